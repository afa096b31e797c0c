using System;

namespace WeldaTix.Model.Images
{
    /// <summary>
    /// Atmospheric transmittance in the long-wave infrared band, from the distance in metres, the
    /// relative humidity in % and a temperature in °C (the caller picks the reflected or the
    /// atmospheric one). Published two-band model of infrared camera metadata: the water vapour
    /// content comes from humidity and temperature, and each band is damped with the square root of
    /// the distance. 1 at distance 0, never below 0.01 so that dividing by it stays possible.
    /// </summary>
    [Serializable]
    internal class Transmittance
    {
        private const double X = 1.9;
        private const double Alpha1 = 0.006569;
        private const double Alpha2 = 0.01262;
        private const double Beta1 = -0.002276;
        private const double Beta2 = -0.00667;
        private const float TransmittanceMin = 0.01f;

        private readonly float distance;
        private readonly float humidite;
        private readonly float temperature;

        public Transmittance(float distance, float humidity, float temperature)
        {
            this.distance = distance;
            this.humidite = humidity;
            this.temperature = temperature;
        }

        public float ValeurTransmittance()
        {
            return this.Calculer();
        }

        public float ValeurTransmittance1958()
        {
            return this.Calculer();
        }

        private float Calculer()
        {
            if (this.distance <= 0f)
                return 1f;
            double t = this.temperature;
            // Water vapour content of the air.
            double h2o = this.humidite / 100.0 * Math.Exp(1.5587 + 0.06939 * t - 0.00027816 * t * t + 0.00000068455 * t * t * t);
            double racineDistance = Math.Sqrt(this.distance);
            double racineH2O = Math.Sqrt(h2o);
            double tau = X * Math.Exp(-racineDistance * (Alpha1 + Beta1 * racineH2O))
                                  + (1 - X) * Math.Exp(-racineDistance * (Alpha2 + Beta2 * racineH2O));
            return (float)Math.Min(1.0, Math.Max(TransmittanceMin, tau));
        }
    }
}
