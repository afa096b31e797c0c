/*
 * Converts a scene temperature in degrees Celsius to the radiant flux it gives over a fixed
 * infrared wavelength band, and converts a flux back to a temperature. The forward direction
 * integrates a Planck-type expression numerically between LambdaMin and LambdaMax. The reverse
 * direction searches between TempMin and TempMax for the temperature whose flux matches. The flux
 * bounds are shared static state, and the temperature setters keep them in step.
 */
using System;
using System.Xml.Serialization;
using MathNet.Numerics;
using MathNet.Numerics.RootFinding;
using MathNet.Numerics.Integration;

namespace WeldaTix.Model.Images
{
    class FluxCalculate
    {
        public static double LambdaMin = 8e-6;
        public static double LambdaMax = 12.25e-6;

        private static double tempMin = -40;
        private static double tempMax = 287;

        /// <summary>
        /// These stay at zero until TempMin and TempMax are assigned, because the initializers
        /// above don't compute them; FluxToTemperature clamps against them.
        /// </summary>
        private static double fluxMax;
        private static double fluxMin;

        public static double TempMin { get => tempMin;
            set {
                tempMin = value;
                fluxMin = TemperatureToFlux(tempMin);
            }
        }
        public static double TempMax { get => tempMax; 
            set
            {
                tempMax = value;
                fluxMax = TemperatureToFlux(tempMax);
            }
        }
        public static double FluxMin { get => fluxMin;}
        public static double FluxMax { get => fluxMax;}

        /// <summary>
        /// Adds 273.15 to get kelvin, then integrates π·h·c²/λ⁵ / (exp(h·c/(λ·Kb·T)) − 1) over the
        /// band with double-exponential quadrature at a target error of 1e-4.
        /// </summary>
        public static double TemperatureToFlux(double Temperature)
        {
            
            // Constantes fixes
            double    Kb             = 1.38e-23        ;                       // [J/K] 
            double    c              = 299792458       ;                      // [m/s] vitesse de la lumière dans le vide
            double    h              = 6.62606957e-34  ;                      // [J·s] constante de Planck
            // ------------
            double    TKscene        = Temperature + 273.15 ;                  // [K] Température absolue
            // retour rayonnement intégré
            return DoubleExponentialTransformation.Integrate((double Lambda) => Math.PI* h * Math.Pow(c, 2) / (Math.Pow(Lambda, 5)) * (1 / (Math.Exp(h * c / Lambda / Kb / TKscene) - 1)), LambdaMin, LambdaMax, 1e-4);
            
        }
        public static double FluxToTemperature(double Flux)
        {

            int MaxIterations = 100;        // Limite de nombre d'itérations du calcul

            double tempFinal;

            Func<double, double> Function =
                (double Temp) =>
                {
                    return TemperatureToFlux(Temp) - Flux;
                };

            // On prend les valeur théorique afin d'éviter les erreurs de calcul qui rende la fonction TemperatureToFlux null ou à infini.
            if(Flux > fluxMax)
            {
                // A flux outside the precomputed bounds clamps to the range end without solving;
                // for example, a reading above FluxMax returns TempMax (287 by default).
                tempFinal = tempMax;
            }else if (Flux < FluxMin)
            {
                tempFinal = TempMin;
            }
            else
            {
                try
                {
                    // Each evaluation of Function runs a full integration, and Brent's method may
                    // take up to 100 iterations to reach a 1e-8 accuracy.
                    tempFinal = Brent.FindRoot(Function, TempMin, TempMax, 1e-08, MaxIterations);
                }
                catch
                {
                    // Any exception from the solver, such as non-convergence, yields -40 instead
                    // of propagating.
                    tempFinal = -40;
                }
            }
            
            


            return tempFinal;

        }

    }
}
