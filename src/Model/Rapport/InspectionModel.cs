using WeldaTix.Model.Formes;
using WeldaTix.Model.Images;
using System;
using System.Collections.Generic;

namespace WeldaTix.Model.Rapport;

/// <summary>
/// Modèle représentant une inspection individuelle dans un rapport.
/// Regroupe les images IR et numériques, fusionnées et graphes,
/// ainsi que les recommandations associées à l'inspection.
/// </summary>
[Serializable]
internal class InspectionModel
{
    /// <summary>
    /// Image thermique infrarouge associée à cette inspection.
    /// </summary>
    private ImageIR imageIR;

    /// <summary>
    /// Image numérique (RGB) associée à cette inspection.
    /// </summary>
    private ImageModel imageNumerique;

    /// <summary>
    /// Image fusionnée combinant l'image IR et l'image numérique pour l'inspection.
    /// </summary>
    private ImageFusionnee imageFusionne;

    /// <summary>
    /// Campaign name of this inspection; null until assigned.
    /// </summary>
    private string nomCampagne;
    /// <summary>
    /// Liste des formes (graphes) issus de l'analyse thermique (points, boîtes, profils).
    /// </summary>
    private List<FormeModel> graphes = new List<FormeModel>();

    /// <summary>
    /// Recommandations textuelles associées à cette inspection.
    /// </summary>
    private string recommandations;
    /// <summary>
    /// Every inspection starts at Mineure until a priority is set explicitly.
    /// </summary>
    private Priorite priorite = Priorite.Mineure;

    /// <summary>
    /// Initialise une nouvelle instance de <see cref="InspectionModel"/> à partir
    /// d'une image IR contenant déjà une image fusionnée.
    /// </summary>
    public InspectionModel(ImageIR imageIR)
    {
        this.imageIR = imageIR;
        // The fused image is copied from the IR image only once, here. Later changes to
        // imageIR.ImageFusionnee are not seen, and the ImageFusionne setter can replace it
        // independently. A null imageIR throws here.
        imageFusionne = imageIR.ImageFusionnee;
    }

    /// <summary>
    /// Image thermique infrarouge associée à cette inspection.
    /// </summary>
    public ImageIR ImageIR
    {
        // There is no setter: the IR image stays fixed for the life of the inspection.
        get { return imageIR; }
    }

    /// <summary>
    /// Image numérique (RGB) associée à cette inspection.
    /// </summary>
    public ImageModel ImageNumerique
    {
        get { return imageNumerique; }
        set { imageNumerique = value; }
    }

    /// <summary>
    /// Image fusionnée (image IR + image numérique) pour cette inspection.
    /// </summary>
    public ImageFusionnee ImageFusionne
    {
        get { return imageFusionne; }
        set { imageFusionne = value; }
    }

    /// <summary>
    /// Liste des formes (graphes) issus de l'analyse thermique, exposée sans accesseur d'écriture.
    /// </summary>
    public List<FormeModel> Graphes
    {
        // The list is created with the instance and cannot be replaced, so callers add or remove
        // shapes in place on this same list.
        get { return graphes; }
    }

    /// <summary>
    /// Nom de la campagne d'inspection associée à cette inspection.
    /// </summary>
    public string NomCampagne
    {
        get { return nomCampagne; }
        set { nomCampagne = value; }
    }

    /// <summary>
    /// Recommandations textuelles associées à cette inspection.
    /// </summary>
    public string Recommandations
    {
        get { return recommandations; }
        set { recommandations = value; }
    }

    public Priorite Priorite
    {
        get {  return priorite; }
        set {  priorite = value; }
    }
}
