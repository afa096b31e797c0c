/*
 * Holds the physical parameters of a thermal measurement and derives an overall transmittance from
 * them through the Transmittance class. Instances come from recorded chunk data or from explicit
 * values. The setters for humidity, reflected temperature, distance and window factor recompute
 * transmittance and then reapply the window factor. Static methods take a scene temperature
 * measured under one parameter set and re-express it under another. They do this either in managed
 * code, through a fourth-power radiometric balance clamped to a range, or for a whole image or a
 * single value through a native library.
 */
using WeldaTix.Model.Images.Chunk;
using WeldaTix.Model.Video;
using WeldaTix.Model.Video.Chunk;
using System;
using System.Runtime.InteropServices;

namespace WeldaTix.Model.Images;

[Serializable]
internal class GrandeursPhysiques
{
  #region Variables

  // -- Variables --
  private float emissivite;
  private float humidite;
  private float tempAmbiantReflect;
  private float distanceEffective;
  private float transmittance;
  private float tempAtm;
  /// <summary>
  /// Window transmission factor multiplied onto the computed transmittance; the default 1 leaves it
  /// unchanged.
  /// </summary>
  private float _transHublot = 1f;
  private float tempMaxImage;
  private float tempMinImage;
  /// <summary>
  /// Only the ChunkData constructor sets this. A value of 1 makes CalculTransmittance use the 1958
  /// formula, and any other value the default one.
  /// </summary>
  private int imageOrigin;

  #endregion Variables

  #region getter/setter

  public float Emissivite
  {
    get
    {
      return this.emissivite;
    }
    set
    {
      this.emissivite = value;
    }
  }

  public float Humidite
  {
    get
    {
      return this.humidite;
    }
    set
    {
      this.humidite = value;
      // Recomputing here overwrites transmittance, so the window factor is applied again.
      this.CalculTransmittance();
      this.transmittance *= this._transHublot;
    }
  }

  public float TempAmbiantReflect
  {
    get
    {
      return this.tempAmbiantReflect;
    }
    set
    {
      this.tempAmbiantReflect = value;
      this.CalculTransmittance();
      this.transmittance *= this._transHublot;
    }
  }

  public float DistanceEffective
  {
    get
    {
      return this.distanceEffective;
    }
    set
    {
      this.distanceEffective = value;
      this.CalculTransmittance();
      this.transmittance *= this._transHublot;
    }
  }

  /// <summary>
  /// The setter stores the value as given, without the window factor. Any later change to humidity,
  /// reflected temperature, distance or window factor overwrites it with a recomputed value.
  /// </summary>
  public float Transmittance
  {
    get
    {
      return this.transmittance;
    }
    set
    {
      this.transmittance = value;
    }
  }

  public float TransHublot
  {
    get
    {
      return this._transHublot;
    }
    set
    {
      // Transmittance is recomputed from scratch before multiplying, so a new factor replaces the
      // old one rather than stacking. For example, a base of 0.9 with factor 0.8 and then 0.5
      // gives 0.45, not 0.36.
      this._transHublot = value;
      this.CalculTransmittance();
      this.transmittance *= this._transHublot;
    }
  }

  public float TempAtm
  {
    get
    {
      return this.tempAtm;
    }
    set
    {
      this.tempAtm = value;
    }
  }

  public float TempMaxImage
  {
    get
    {
      return this.tempMaxImage;
    }
    set
    {
      this.tempMaxImage = value;
    }
  }

  public float TempMinImage
  {
    get
    {
      return this.tempMinImage;
    }
    set
    {
      this.tempMinImage = value;
    }
  }

  /// <summary>
  /// Exposes the int origin as a float. There is no setter here.
  /// </summary>
  public float ImageOrigin
  {
    get
    {
      return this.imageOrigin;
    }
  }

  #endregion getter/setter

  #region Dll_Importation1
  /// <summary>
  /// float[,] arrays are blittable and go to native code as a pointer to their contiguous row-major
  /// data, so height and width must match the arrays' real dimensions.
  /// </summary>
  [DllImport("CamReport_GrandeursPhysiquesLib_x86.dll")]
  public static extern void InfluenceCorrectionFlux(double transmittance, float emissivity, float tempAtm, float tempRefl, float[,] imageSrc, float[,] correctedImage, int height, int width);

  /// <summary>
  /// Scalar variant: both temperatures pass by reference, so the native side writes the result
  /// straight into the caller's variable.
  /// </summary>
  [DllImport("CamReport_GrandeursPhysiquesLib_x86.dll")]
  public static extern void InfluenceCorrectionFluxSimple(double transmittance, float emissivity, float tempAtm, float tempRefl, ref float temperatureSrc, ref float correctedTemperature);
  #endregion

  #region Constructeurs

  public GrandeursPhysiques() { }

  /// <summary>
  /// Emissivity type '1' to '3' selects the matching user emissivity; '4' or any other char selects
  /// the recorded one. A stored 0.01 becomes 1. The image range is fixed at -100 to 500.
  /// </summary>
  public GrandeursPhysiques(ChunkDataVideo chunkDataVideo)
  {
    switch (chunkDataVideo.EnvEmissivityType)
    {
      case '1':
        this.emissivite = chunkDataVideo.EnvEmissivityUser1;
        break;
      case '2':
        this.emissivite = chunkDataVideo.EnvEmissivityUser2;
        break;
      case '3':
        this.emissivite = chunkDataVideo.EnvEmissivityUser3;
        break;
      case '4':
      default:
        this.emissivite = chunkDataVideo.EnvEmissivity;
        break;
    }
    this.emissivite = this.emissivite == 0.01f ? 1f : this.emissivite;
    this.humidite = chunkDataVideo.EnvHumidity;
    this.tempAmbiantReflect = chunkDataVideo.EnvReflectedAmbientTemp;
    this.distanceEffective = chunkDataVideo.EnvDistance;
    this.tempAtm = chunkDataVideo.EnvAtmosphericTemp;
    this.tempMaxImage = 500f;
    this.tempMinImage = -100f;
    this.CalculTransmittance1958();
    // The window factor is read after the 1958 transmittance is computed, and it is multiplied in
    // once. imageOrigin stays 0 here, so a later setter call recomputes through
    // CalculTransmittance's default branch instead.
    this._transHublot = chunkDataVideo.EnvTransmittance;
    this.transmittance *= this._transHublot;
  }

  /// <summary>
  /// Uses the same emissivity selection as the video-chunk constructor, but takes the image range
  /// and origin from the chunk.
  /// </summary>
  public GrandeursPhysiques(ChunkData chunkData)
  {
    switch (chunkData.EnvEmissivityType)
    {
      case '1':
        this.emissivite = chunkData.EnvEmissivityUser1;
        break;
      case '2':
        this.emissivite = chunkData.EnvEmissivityUser2;
        break;
      case '3':
        this.emissivite = chunkData.EnvEmissivityUser3;
        break;
      case '4':
      default:
        this.emissivite = chunkData.EnvEmissivity;
        break;
    }
    this.emissivite = this.emissivite == 0.01f ? 1f : this.emissivite;
    this.humidite = chunkData.EnvHumidity;
    this.tempAmbiantReflect = chunkData.EnvReflectedAmbientTemp;
    this.distanceEffective = chunkData.EnvDistance;
    this.tempAtm = chunkData.EnvAtmospheriqueTemp;
    this.tempMaxImage = chunkData.TempMaxImage;
    this.tempMinImage = chunkData.TempMinImage;
    this._transHublot = 1f;
    this.imageOrigin = chunkData.Origin;
    // imageOrigin is assigned above because CalculTransmittance branches on it. Origin 1 uses the
    // 1958 formula with atmospheric temperature and the chunk's window factor. Any other origin
    // uses the default formula with reflected temperature and a factor of 1.
    if (this.imageOrigin == 1)
    {
      this.CalculTransmittance1958();
      this._transHublot = chunkData.TransHublot;
      this.transmittance *= this._transHublot;
    }
    else
    {
      this.CalculTransmittance();
    }
  }

  /// <summary>
  /// Takes transmittance as given instead of computing it, and tempAtm and imageOrigin stay 0. Any
  /// later setter call replaces the given value with one computed from zero humidity and zero
  /// distance.
  /// </summary>
  public GrandeursPhysiques(float emissivite, float newTempAmbiantReflect, float transmittance)
  {
    this.emissivite = emissivite;
    this.humidite = 0f;
    this.tempAmbiantReflect = newTempAmbiantReflect;
    this.distanceEffective = 0f;
    this._transHublot = 1f;
    this.transmittance = transmittance;
  }

  /// <summary>
  /// imageOrigin is 0 here, so CalculTransmittance takes its default, non-1958 branch. tempAtm
  /// stays 0.
  /// </summary>
  public GrandeursPhysiques(float newEmissivite, float newHumidite, float newTempAmbiantReflect, float newDistanceEffective)
  {
    this.emissivite = newEmissivite;
    this.humidite = newHumidite;
    this.tempAmbiantReflect = newTempAmbiantReflect;
    this.distanceEffective = newDistanceEffective;
    this._transHublot = 1f;
    this.CalculTransmittance();
  }

  /// <summary>
  /// Copies the six values Equals compares plus the window factor. The image range and imageOrigin
  /// keep their default of 0, so setters on the copy use the default formula.
  /// </summary>
  public GrandeursPhysiques(GrandeursPhysiques grandeursPhysiques)
  {
    this.emissivite = grandeursPhysiques.emissivite;
    this.humidite = grandeursPhysiques.humidite;
    this.tempAmbiantReflect = grandeursPhysiques.tempAmbiantReflect;
    this.distanceEffective = grandeursPhysiques.distanceEffective;
    this.tempAtm = grandeursPhysiques.tempAtm;
    this.transmittance = grandeursPhysiques.transmittance;
    this._transHublot = grandeursPhysiques._transHublot;
  }

  #endregion Constructeurs

  #region Methods

  /// <summary>
  /// Uses the atmospheric temperature and overwrites transmittance without the window factor.
  /// Callers multiply the factor in afterwards.
  /// </summary>
  public void CalculTransmittance1958()
  {
    var newTransmittance = new Transmittance(this.distanceEffective, this.humidite, this.tempAtm);
    this.transmittance = newTransmittance.ValeurTransmittance1958();
  }

  /// <summary>
  /// In both branches the reflected ambient temperature, not tempAtm, is the temperature input. The
  /// result excludes the window factor.
  /// </summary>
  public void CalculTransmittance()
  {
    var newTransmittance = new Transmittance(this.distanceEffective, this.humidite, this.tempAmbiantReflect);
    if (this.imageOrigin == 1)
    {
      this.transmittance = newTransmittance.ValeurTransmittance1958();
    }
    else
    {
      this.transmittance = newTransmittance.ValeurTransmittance();
    }
  }

  #endregion Methods

  #region GetHashCode/Equals

  /// <summary>
  /// XOR of the same six fields Equals compares, so equal instances hash equally. The window
  /// factor, image range and origin are ignored by both.
  /// </summary>
  public override int GetHashCode()
  {
    return this.emissivite.GetHashCode() ^
        this.humidite.GetHashCode() ^
        this.tempAmbiantReflect.GetHashCode() ^
        this.distanceEffective.GetHashCode() ^
        this.transmittance.GetHashCode() ^
        this.tempAtm.GetHashCode();
  }

  /// <summary>
  /// Exact float comparison: values that differ only by rounding are unequal, and a NaN field makes
  /// an instance unequal even to itself.
  /// </summary>
  public override bool Equals(object obj)
  {
    GrandeursPhysiques pPhysiques = obj as GrandeursPhysiques;
    return pPhysiques != null &&
        pPhysiques.emissivite == this.emissivite &&
        pPhysiques.humidite == this.humidite &&
        pPhysiques.tempAmbiantReflect == this.tempAmbiantReflect &&
        pPhysiques.distanceEffective == this.distanceEffective &&
        pPhysiques.transmittance == this.transmittance &&
        pPhysiques.tempAtm == this.tempAtm;
  }

  #endregion GetHashCode/Equals

  #region Calculs

  // ---- Changement de temperature ----

  [Obsolete]
  public static float ChangementEmissivite(float emissiviteScene, float tempScene, float emissiviteSceneNew, float tempAmbiantReflect, float minTemp, float maxTemp)
  {
    // la temperature de la scene en Kelvin
    // f(x) := (emissiviteScene * x ^ 4 + tscene0 ^ 4 * (emissiviteSceneNew - emissiviteScene)) / emissiviteSceneNew
    float tempSceneNew = (float)Math.Pow(
        (emissiviteScene * Math.Pow(tempScene + 273.15, 4) +
        Math.Pow(tempAmbiantReflect + 273.15, 4) *
        (emissiviteSceneNew - emissiviteScene)) /
        emissiviteSceneNew, 0.25f);
    return VerificationValeur(minTemp, maxTemp, tempSceneNew - 273.15f);
  }

  [Obsolete]
  public static float ChangementDistanceHumidite(float tempScene, float tempAmbiantReflect, float humidite, float distance, float humiditeNew, float distanceNew, float minTemp, float maxTemp)
  {
    // Both transmittances use the 1958 formula with the reflected ambient temperature as input;
    // only distance and humidity differ between them.
    var transmittance = new Transmittance(distance, humidite, tempAmbiantReflect);
    var transmittanceNew = new Transmittance(distanceNew, humiditeNew, tempAmbiantReflect);
    // La temperature de la scene en Kelvin
    // f(x) := (tscenedonnee ^ 4 * transinit + tscene0 ^ 4 * (transnew - transinit)) / transnew
    float tempSceneNew = (float)Math.Pow(
        (transmittance.ValeurTransmittance1958() * Math.Pow(tempScene + 273.15, 4)
        + Math.Pow(tempAmbiantReflect + 273.15, 4) *
        (transmittanceNew.ValeurTransmittance1958() - transmittance.ValeurTransmittance1958())) /
        transmittanceNew.ValeurTransmittance1958(), 0.25f);
    return VerificationValeur(minTemp, maxTemp, tempSceneNew - 273.15f);
  }

  [Obsolete]
  public static float ChangementTemperatureAmbiante(float tempScene, float tempAmbiantReflect, float humidite, float distance, float newTempAmbiantReflect, float minTemp, float maxTemp)
  {
    // Only the reflected temperature differs between the two transmittances. The change therefore
    // acts both through transmittance and through the ambient fourth-power term.
    var transmittance = new Transmittance(distance, humidite, tempAmbiantReflect);
    var transmittanceNew = new Transmittance(distance, humidite, newTempAmbiantReflect);
    // La temperature de la scene en kelvin
    // f(x) := (tscenedonnee ^ 4 - tambianteinit ^ 4) * transinit / transnew + x ^ 4
    float tempSceneNew = (float)Math.Pow(
        ((transmittance.ValeurTransmittance1958() * (Math.Pow(tempScene + 273.15, 4) -
        Math.Pow(tempAmbiantReflect + 273.15, 4))) / transmittanceNew.ValeurTransmittance1958()
        + Math.Pow(newTempAmbiantReflect + 273.15, 4)), 0.25f);
    return VerificationValeur(minTemp, maxTemp, tempSceneNew - 273.15f);
  }

  /// <summary>
  /// Identical initial and new parameters cancel the ambient terms and return tempScene, clamped.
  /// Example: emissivity 1 to 0.5, transmittance 1, ambient 20 °C, scene 100 °C. The numerator is
  /// 1.939e10 - 0.5 × 7.385e9 = 1.570e10, which divided by 0.5 gives 3.139e10. Its fourth root is
  /// 420.9 K, about 147.8 °C.
  /// </summary>
  public static float ChangementGrandeurPhysique(float tempScene,
      GrandeursPhysiques GrandeursInitiales, GrandeursPhysiques GrandeursNouvelles,
      float minTemp, float maxTemp)
  {
    // Values are read through the properties, so the transmittance used already includes any
    // window factor applied to each instance.
    float emissivite = GrandeursInitiales.Emissivite;
    float tempAmbReflect = GrandeursInitiales.TempAmbiantReflect;
    float transmittance = GrandeursInitiales.Transmittance;

    float emissiviteNew = GrandeursNouvelles.Emissivite;
    float tempAmbReflectNew = GrandeursNouvelles.TempAmbiantReflect;
    float transmittanceNew = GrandeursNouvelles.Transmittance;
    // f(x) := ((emissivité * transmittance * x ^ 4) + (1 - emissivité * transmittance) *
    //          temperatureAmbiante ^ 4 - (1 - EmissiviteNouveaux * transmittanceNouveaux) *
    //          temperatureAmbianteNouveaux ^ 4) / (EmissiviteNouveaux * transmittanceNouveaux)
    float tempSceneNew = (float)Math.Pow(
        ((emissivite * transmittance * Math.Pow(tempScene + 273.15, 4))
        + Math.Pow(tempAmbReflect + 273.15, 4) * (1 - (emissivite * transmittance))
        - Math.Pow(tempAmbReflectNew + 273.15, 4) * (1 - (emissiviteNew * transmittanceNew))) /
        (emissiviteNew * transmittanceNew), 0.25f);
    // If the new emissivity × transmittance product is 0, the division is non-finite. A positive
    // numerator then gives infinity, which clamps to maxTemp.
    return VerificationValeur(minTemp, maxTemp, tempSceneNew - 273.15f);
  }

  /// <summary>
  /// Calcul le changement de temperatures
  /// </summary>
  public static float ChangementGrandeurPhysiqueNew(float tempScene,
      GrandeursPhysiques GrandeursInitiales, GrandeursPhysiques GrandeursNouvelles,
      float minTemp, float maxTemp)
  {
    double emissivite = GrandeursInitiales.Emissivite;
    double tempAmbReflect = GrandeursInitiales.TempAmbiantReflect;
    double transmittance = GrandeursInitiales.Transmittance;

    double emissiviteNew = GrandeursNouvelles.Emissivite;
    double tempAmbReflectNew = GrandeursNouvelles.TempAmbiantReflect;
    double transmittanceNew = GrandeursNouvelles.Transmittance;

    // const Temp Min And Max
    FluxCalculate.TempMax = maxTemp;
    // These static fields are assigned before any FluxCalculate conversion in this call. They are
    // shared by every caller, so the last range set stays in place.
    FluxCalculate.TempMin = minTemp;

    // f(x) := ((emissivité * transmittance * x ^ 4) + (1 - emissivité * transmittance) *
    //          temperatureAmbiante ^ 4 - (1 - emissiviteNouveaux * transmittanceNouveaux) *
    //          temperatureAmbianteNouveaux ^ 4) / (emissiviteNouveaux * transmittanceNouveaux)
    float tempSceneNew = (float)FluxCalculate.FluxToTemperature(
        ((emissivite * transmittance * FluxCalculate.TemperatureToFlux(tempScene))
        + (1 - (emissivite * transmittance)) * FluxCalculate.TemperatureToFlux(tempAmbReflect)
        - (1 - (emissiviteNew * transmittanceNew)) * FluxCalculate.TemperatureToFlux(tempAmbReflectNew)) /
        (emissiviteNew * transmittanceNew));
    // No 273.15 offset is applied here, unlike ChangementGrandeurPhysique; the FluxToTemperature
    // result is clamped as is.
    return VerificationValeur(minTemp, maxTemp, tempSceneNew);
  }

  /// <summary>
  /// Fonction pour faire les calculs a la main
  /// </summary>
  [Obsolete]
  public static float ChangementGrandeurPhysiqueNewFormule(float tempScene, GrandeursPhysiques GrandeursNouvelles)
  {
    // Uses a fixed range of -40 to 500 rather than any range stored in the instance.
    float minTemp = -40f;
    float maxTemp = 500f;

    double A = 1 / (GrandeursNouvelles.emissivite * GrandeursNouvelles.transmittance);
    double B = (1 - GrandeursNouvelles.emissivite) * Math.Pow(GrandeursNouvelles.TempAmbiantReflect, 4)
        / GrandeursNouvelles.emissivite;
    double C = ((1 - GrandeursNouvelles.transmittance) * Math.Pow(GrandeursNouvelles.TempAtm, 4)) * A + B;
    double D = A * Math.Pow(tempScene + 273.15, 4) - C;
    // A negative D has no real fourth root, so the lower bound is returned at once.
    if (D < 0)
    { return minTemp; }

    // Taking the square root twice gives the fourth root of D, read as Kelvin and shifted to
    // Celsius before clamping.
    float tempSceneNew = VerificationValeur(minTemp, maxTemp, (float)Math.Sqrt(Math.Sqrt(D))
        - 273.15f);
    return tempSceneNew;
  }

  /// <summary>
  /// Clamps x to the range. For example, 612 with max 500 gives 500, and -55 with min -40 gives
  /// -40. NaN, which Math.Pow yields for a negative base, fails both comparisons and is returned
  /// unchanged.
  /// </summary>
  private static float VerificationValeur(float minTemp, float maxTemp, float x)
  {
    if (x > maxTemp)
    {
      x = maxTemp;
    }
    else if (x < minTemp)
    {
      x = minTemp;
    }

    return x;
  }

  public static void CalculerTableauTemperature(
      GrandeursPhysiques grandeursPhysiquesInitiales,
      GrandeursPhysiques grandeursPhysiquesActuelles,
      float[,] temperaturesInitiales, float[,] temperaturesActuelles,
      float minTemp, float maxTemp)
  {
    // Loop bounds come from the output array, so the input array must be at least as large in both
    // dimensions or indexing throws. Every cell is converted independently with the same two
    // parameter sets.
    for (int i = 0; i < temperaturesActuelles.GetLength(0); i++)
    {
      for (int j = 0; j < temperaturesActuelles.GetLength(1); j++)
      {
        temperaturesActuelles[i, j] = ChangementGrandeurPhysiqueNew(
            temperaturesInitiales[i, j], grandeursPhysiquesInitiales,
            grandeursPhysiquesActuelles, minTemp, maxTemp);
      }
    }
  }

  /// <summary>
  /// Fonction pour calculer le changement de puissance 4 dans un tableau de flux
  /// </summary>
  public static void CalculerTableauTemperature1958(
      GrandeursPhysiques grandeursPhysiquesActuelles,
      float[,] temperaturesInitiales, float[,] temperaturesActuelles)
  {
    // Only these dimensions reach native code, so the input array must have the same shape as the
    // output array.
    int height = temperaturesActuelles.GetLength(0);
    int width = temperaturesActuelles.GetLength(1);
    // Only the current parameter set is passed; transmittance is widened from float to double for
    // the native signature.
    InfluenceCorrectionFlux(grandeursPhysiquesActuelles.Transmittance,
        grandeursPhysiquesActuelles.Emissivite,
        grandeursPhysiquesActuelles.TempAtm,
        grandeursPhysiquesActuelles.TempAmbiantReflect,
        temperaturesInitiales, temperaturesActuelles,
        height, width);
  }

  /// <summary>
  /// Fonction pour calculer le changement de puissance 4 pour une seul valeur simple(Passage par DLL)
  /// </summary>
  public static void CalculerValeurTemperature1958(
      GrandeursPhysiques grandeursPhysiquesActuelles,
      ref float temperatureInitiale, ref float temperatureActuelle)
  {
    // Applies the same native correction to one value, and the result lands in temperatureActuelle
    // through the ref parameter.
    InfluenceCorrectionFluxSimple(grandeursPhysiquesActuelles.Transmittance,
        grandeursPhysiquesActuelles.Emissivite,
        grandeursPhysiquesActuelles.TempAtm,
        grandeursPhysiquesActuelles.TempAmbiantReflect,
        ref temperatureInitiale, ref temperatureActuelle);
  }
  #endregion Calculs
}
