// Stand-in for the game's random helpers (RoR2.Xoroshiro128Plus, RoR2.WeightedSelection<T>): a real xoroshiro128+
// generator seeded through splitmix64, and a real weighted pick.
using System;
using System.Collections.Generic;

namespace RoR2
{
    public class Xoroshiro128Plus
    {
        private ulong s0;
        private ulong s1;

        public Xoroshiro128Plus(ulong seed)
        {
            ResetSeed(seed);
        }

        public void ResetSeed(ulong seed)
        {
            s0 = SplitMix(ref seed);
            s1 = SplitMix(ref seed);
        }

        private static ulong SplitMix(ref ulong x)
        {
            ulong z = x += 0x9E3779B97F4A7C15UL;
            z = (z ^ (z >> 30)) * 0xBF58476D1CE4E5B9UL;
            z = (z ^ (z >> 27)) * 0x94D049BB133111EBUL;
            return z ^ (z >> 31);
        }

        private static ulong Rotl(ulong x, int k) => (x << k) | (x >> (64 - k));

        public ulong nextUlong
        {
            get
            {
                ulong a = s0, b = s1, result = a + b;
                b ^= a;
                s0 = Rotl(a, 24) ^ b ^ (b << 16);
                s1 = Rotl(b, 37);
                return result;
            }
        }

        public uint nextUint => (uint)(nextUlong >> 32);
        public bool nextBool => (nextUlong >> 63) != 0;
        public float nextNormalizedFloat => (nextUlong >> 40) * (1f / (1 << 24));

        public float RangeFloat(float minInclusive, float maxExclusive) => minInclusive + (maxExclusive - minInclusive) * nextNormalizedFloat;

        public int RangeInt(int minInclusive, int maxExclusive)
        {
            if (maxExclusive <= minInclusive)
                return minInclusive;
            return minInclusive + (int)(nextUlong % (ulong)(maxExclusive - minInclusive));
        }

        public T NextElementUniform<T>(IList<T> list) => list[RangeInt(0, list.Count)];
    }

    public class WeightedSelection<T>
    {
        public struct ChoiceInfo
        {
            public T value;
            public float weight;
        }

        private readonly List<ChoiceInfo> choices = new List<ChoiceInfo>();

        /// <summary>
        /// The capacity argument is ignored here, and the list grows as choices are added; the
        /// game's WeightedSelection allocates its choice array with it.
        /// </summary>
        public WeightedSelection(int capacity = 8)
        {
        }

        public int Count => choices.Count;
        public float totalWeight { get; private set; }

        public void AddChoice(T value, float weight)
        {
            choices.Add(new ChoiceInfo { value = value, weight = weight });
            totalWeight += weight;
        }

        public void Clear()
        {
            choices.Clear();
            totalWeight = 0f;
        }

        public ChoiceInfo GetChoice(int i) => choices[i];

        public int EvaluateToChoiceIndex(float normalizedIndex)
        {
            if (choices.Count == 0)
                throw new InvalidOperationException("Cannot evaluate an empty WeightedSelection.");
            float target = normalizedIndex * totalWeight;
            float sum = 0f;
            for (int i = 0; i < choices.Count; i++)
            {
                sum += choices[i].weight;
                if (target < sum)
                    return i;
            }
            return choices.Count - 1;
        }

        public T Evaluate(float normalizedIndex) => choices[EvaluateToChoiceIndex(normalizedIndex)].value;
    }
}
