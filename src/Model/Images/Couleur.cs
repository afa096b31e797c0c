/*
 * Serializable value type holding one byte each for the A, R, G and B channels.
 */
using System;

namespace WeldaTix.Model.Images;

[Serializable]
public struct Couleur
{
    #region Fields
    public byte A;
    public byte R;
    public byte G;
    public byte B;
    #endregion
}
