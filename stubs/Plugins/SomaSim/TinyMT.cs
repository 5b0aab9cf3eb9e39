// Stand-in for SomaSim.Math (asset-store package): IRandom and TinyMT, a TinyMT32 generator (Saito & Matsumoto's
// tiny Mersenne Twister, default parameters), written from the published algorithm.
using System;

namespace SomaSim.Math
{
    public interface IRandom
    {
        void Init(uint seed);
        // min <= x < max (min when max <= min).
        int Generate(int min, int max);
        // min <= x < max.
        float Generate(float min, float max);
        // 0 <= x < 1.
        float GenerateFloat();
    }

    public class TinyMT : IRandom
    {
        const uint Mat1 = 0x8f7011ee, Mat2 = 0xfc78ff1f, TMat = 0x3793fdff;
        readonly uint[] _s = new uint[4];

        public TinyMT() { Init(0); }

        public void Init(uint seed)
        {
            _s[0] = seed; _s[1] = Mat1; _s[2] = Mat2; _s[3] = TMat;
            for (uint i = 1; i < 8; i++)
            {
                uint prev = _s[(i - 1) & 3];
                _s[i & 3] ^= i + 1812433253u * (prev ^ (prev >> 30));
            }
            if ((_s[0] & 0x7fffffff) == 0 && _s[1] == 0 && _s[2] == 0 && _s[3] == 0)
            {
                _s[0] = 'T'; _s[1] = 'I'; _s[2] = 'N'; _s[3] = 'Y';
            }
            for (int i = 0; i < 8; i++) NextState();
        }

        void NextState()
        {
            uint y = _s[3];
            uint x = (_s[0] & 0x7fffffff) ^ _s[1] ^ _s[2];
            x ^= x << 1;
            y ^= (y >> 1) ^ x;
            _s[0] = _s[1];
            _s[1] = _s[2];
            _s[2] = x ^ (y << 10);
            _s[3] = y;
            if ((y & 1) != 0) { _s[1] ^= Mat1; _s[2] ^= Mat2; }
        }

        uint Temper()
        {
            uint t0 = _s[3];
            uint t1 = _s[0] + (_s[2] >> 8);
            t0 ^= t1;
            if ((t1 & 1) != 0) t0 ^= TMat;
            return t0;
        }

        // The next 32-bit output.
        public uint GenerateUInt()
        {
            NextState();
            return Temper();
        }

        public float GenerateFloat()
        {
            return (GenerateUInt() >> 8) * (1.0f / 16777216.0f);
        }

        public int Generate(int min, int max)
        {
            if (max <= min) return min;
            uint range = (uint)((long)max - min);
            // Rejection keeps every value in the range equally likely.
            uint limit = uint.MaxValue - (uint.MaxValue % range + 1) % range;
            uint r;
            do { r = GenerateUInt(); } while (r > limit);
            return (int)(min + (long)(r % range));
        }

        public float Generate(float min, float max)
        {
            return min + (max - min) * GenerateFloat();
        }
    }
}
