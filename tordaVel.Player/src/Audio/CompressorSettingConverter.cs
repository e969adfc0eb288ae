/*
 * Maps compressor values linearly between a native range and a 0-to-1 app scale, with Item1 at 0
 * and Item2 at 1. The Tuple overloads convert to ValueTuple and delegate.
 */
using System;

namespace tordaVel.Player.Audio
{
    public static class CompressorSettingConverter
    {
        public static float NativeToApp(float nativeValue, Tuple<float, float> nativeRange)
        {
            return NativeToApp(nativeValue, new ValueTuple<float, float>(nativeRange.Item1, nativeRange.Item2));
        }

        public static float NativeToApp(float nativeValue, ValueTuple<float, float> nativeRange)
        {
            nativeValue = nativeValue.Clamp(nativeRange.Item1, nativeRange.Item2);
            // For a ratio range of (1, 100), a native 3 gives (3 - 1) / 99 ≈ 0.0202.
            return ((nativeValue - nativeRange.Item1) / (nativeRange.Item2 - nativeRange.Item1)).Clamp(0, 1);
        }

        public static float AppToNative(float appValue, Tuple<float, float> nativeRange)
        {
            return AppToNative(appValue, new ValueTuple<float, float>(nativeRange.Item1, nativeRange.Item2));
        }

        public static float AppToNative(float appValue, ValueTuple<float, float> nativeRange)
        {
            appValue = appValue.Clamp(0, 1);
            // This is the inverse mapping: with a range of (1, 100), an app value of 0.5 gives 0.5
            // × 99 + 1 = 50.5.
            return (appValue * (nativeRange.Item2 - nativeRange.Item1) + nativeRange.Item1).Clamp(nativeRange.Item1, nativeRange.Item2);
        }
    }
}
