// Stand-in for Unity's Random (UnityEngine): one shared generator, randomly seeded, reseeded by InitState, saved and put back through state.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random generator = new System.Random();

        // A saved state is the generator itself, which InitState replaces rather than changes.
        public struct State
        {
            internal System.Random generator;
        }

        public static State state
        {
            get => new State { generator = generator };
            set => generator = value.generator;
        }

        public static void InitState(int seed)
        {
            generator = new System.Random(seed);
        }

        // In [0, 1], both ends included.
        public static float value => generator.Next(0x1000001) / (float)0x1000000;

        // min inclusive, max exclusive; min when they are equal.
        public static int Range(int min, int max)
        {
            return max >= min ? min + generator.Next(max - min) : min - generator.Next(min - max);
        }

        // Both ends included.
        public static float Range(float min, float max) => min + (max - min) * value;
    }
}
