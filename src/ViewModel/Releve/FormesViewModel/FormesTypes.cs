/*
 * Internal shape kinds, NoneType through VernierType, with DeleteType last at value eight.
 */
namespace WeldaTix.ViewModel.Releve.FormesViewModel
{
    internal enum FormesTypes
    {
        NoneType,
        EllipseType,
        RectangleType,
        LigneType,
        PolylineType,
        PolygoneType,
        PointType,
        VernierType,
        DeleteType
    }
}
