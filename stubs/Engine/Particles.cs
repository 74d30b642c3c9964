// Stand-in for the Unity engine's ParticleSystem: the emission, shape and colour-over-lifetime
// modules write through to their system, as in the engine; nothing is emitted or drawn.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public bool emissionEnabled = true;
        public MinMaxCurve emissionRate;
        public float shapeRadius = 1;
        public MinMaxGradient color;
        public float startSize = 1;

        public EmissionModule emission => new EmissionModule { system = this };
        public ShapeModule shape => new ShapeModule { system = this };
        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule { system = this };

        public struct EmissionModule
        {
            internal ParticleSystem system;
            public bool enabled { get => system.emissionEnabled; set => system.emissionEnabled = value; }
            public MinMaxCurve rate { get => system.emissionRate; set => system.emissionRate = value; }
        }

        public struct ShapeModule
        {
            internal ParticleSystem system;
            public float radius { get => system.shapeRadius; set => system.shapeRadius = value; }
        }

        public struct ColorOverLifetimeModule
        {
            internal ParticleSystem system;
            public MinMaxGradient color { get => system.color; set => system.color = value; }
        }

        public struct MinMaxCurve
        {
            float value;

            public MinMaxCurve(float constant)
            {
                value = constant;
            }

            public float constant => value;
            /// <summary>
            /// Both bounds read the one stored value, so constantMax always equals constant here;
            /// in Unity it is a separate upper bound.
            /// </summary>
            public float constantMax => value;

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MinMaxGradient
        {
            public Gradient gradient;

            public MinMaxGradient(Gradient gradient)
            {
                this.gradient = gradient;
            }

            public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
        }
    }

    public class Gradient
    {
        public GradientColorKey[] colorKeys = new GradientColorKey[0];
        public GradientAlphaKey[] alphaKeys = new GradientAlphaKey[0];

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color color, float time)
        {
            this.color = color;
            this.time = time;
        }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }
}
