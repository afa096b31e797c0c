/* CamReport_GrandeursPhysiquesLib_x86: radiometric correction of temperatures for emissivity, transmittance,
   atmospheric and reflected temperatures (GrandeursPhysiques.cs), by the fourth power of the kelvin
   temperatures, as GrandeursPhysiques.ChangementGrandeurPhysiqueNewFormule. */
#include <math.h>
#include "CamReport.h"

#define KELVIN 273.15
#define TEMP_MIN (-40.0)
#define TEMP_MAX 500.0

static float corriger(double transmittance, float emissivity, float tempAtm, float tempRefl, float temp)
{
    double a = 1.0 / (emissivity * transmittance);
    double b = (1.0 - emissivity) / emissivity * pow(tempRefl + KELVIN, 4);
    double c = (1.0 - transmittance) * pow(tempAtm + KELVIN, 4) * a + b;
    double d = a * pow(temp + KELVIN, 4) - c;
    double t;

    /* No real fourth root: lower limit. */
    if (d < 0)
        return (float)TEMP_MIN;
    t = sqrt(sqrt(d)) - KELVIN;
    if (t > TEMP_MAX) t = TEMP_MAX;
    else if (t < TEMP_MIN) t = TEMP_MIN;
    return (float)t;
}

EXPORT void APPEL InfluenceCorrectionFlux(double transmittance, float emissivity, float tempAtm, float tempRefl,
    const float *imageSrc, float *correctedImage, int height, int width)
{
    long i, n = (long)height * width;
    for (i = 0; i < n; i++)
        correctedImage[i] = corriger(transmittance, emissivity, tempAtm, tempRefl, imageSrc[i]);
}

EXPORT void APPEL InfluenceCorrectionFluxSimple(double transmittance, float emissivity, float tempAtm, float tempRefl,
    float *temperatureSrc, float *correctedTemperature)
{
    *correctedTemperature = corriger(transmittance, emissivity, tempAtm, tempRefl, *temperatureSrc);
}
