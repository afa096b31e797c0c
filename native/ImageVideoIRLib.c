/* CamReport_ImageVideoIRLib_x86: float pixels of a video or stream frame and their statistics
   (ImageVideoIR.cs, ImageStreamingIR.cs, FormeViewModel.cs; managed twin ImageIR.CalculerStatImageIR). */
#include <string.h>
#include "CamReport.h"

/* donnees[k] = float32 little-endian at tab[offset + 4k], for k < height * width, while inside the first
   limitChunk bytes of tab (the callers pass its byte length). */
EXPORT void APPEL TbPixels(float *donnees, const uint8_t *tab, int height, int width, int offset, int limitChunk)
{
    long k, n = (long)height * width;
    for (k = 0; k < n; k++)
    {
        long position = offset + 4 * k;
        if (position + 4 > limitChunk)
            break;
        memcpy(&donnees[k], tab + position, 4);
    }
}

/* Min and max at the pixel ids the camera gives (x = id % width, y = id / width), the mean of all pixels,
   and the palette bounds kept at the same relative place in the new range. An id outside the image is
   searched for: first pixel in row order. */
EXPORT void APPEL CalculerStatImageIR(int width, int height, float *ajustementMin, float *ajustementMax, int acqMinId,
    int acqMaxId, const float *temperatures, float *tempMin, float *tempMax, float *tempMoy, int *minX, int *minY,
    int *maxX, int *maxY)
{
    long i, n = (long)height * width;
    float ratioMin = 0, ratioMax = 0;
    int ratioInit = 0;
    double somme = 0;
    long idMin = acqMinId, idMax = acqMaxId;

    if (n <= 0)
        return;

    /* A bound of exactly 0 counts as unset, as does a range of one value. */
    if (*ajustementMax != 0 && *ajustementMin != 0 && *tempMax != *tempMin)
    {
        ratioMax = (*ajustementMax - *tempMin) / (*tempMax - *tempMin);
        ratioMin = (*ajustementMin - *tempMin) / (*tempMax - *tempMin);
        ratioInit = 1;
    }

    if (idMin < 0 || idMin >= n)
    {
        idMin = 0;
        for (i = 1; i < n; i++)
            if (temperatures[i] < temperatures[idMin]) idMin = i;
    }
    if (idMax < 0 || idMax >= n)
    {
        idMax = 0;
        for (i = 1; i < n; i++)
            if (temperatures[i] > temperatures[idMax]) idMax = i;
    }
    *tempMin = temperatures[idMin];
    *tempMax = temperatures[idMax];
    *minX = (int)(idMin % width);
    *minY = (int)(idMin / width);
    *maxX = (int)(idMax % width);
    *maxY = (int)(idMax / width);

    for (i = 0; i < n; i++)
        somme += temperatures[i];
    *tempMoy = (float)(somme / n);

    if (ratioInit)
    {
        *ajustementMin = ratioMin * (*tempMax - *tempMin) + *tempMin;
        *ajustementMax = ratioMax * (*tempMax - *tempMin) + *tempMin;
    }
    else
    {
        *ajustementMin = *tempMin;
        *ajustementMax = *tempMax;
    }
}

/* Max, min and mean of the first taille values of donnees (FormeViewModel: the pixels of a shape on a video
   or stream frame). With no value the results are left as they are. */
EXPORT void APPEL MinMaxMoyForme(const float *donnees, float *max, float *min, float *moy, int taille)
{
    int i;
    double somme = 0;

    if (taille <= 0)
        return;

    *max = donnees[0];
    *min = donnees[0];
    for (i = 0; i < taille; i++)
    {
        if (donnees[i] > *max) *max = donnees[i];
        if (donnees[i] < *min) *min = donnees[i];
        somme += donnees[i];
    }
    *moy = (float)(somme / taille);
}
