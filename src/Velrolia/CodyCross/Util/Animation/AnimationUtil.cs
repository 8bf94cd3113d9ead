/*
 * Provides easing functions with DOTween's EaseFunction signature of time, duration, overshoot and
 * period. The spring variants ignore their last two arguments and call SpringFunctionInternal with
 * a fixed initial velocity and damping ratio. BounceActionWithDuration is a fifth-degree
 * polynomial in normalized time. CreateBezierCurve turns two control points into an ease evaluated
 * by Bezier.
 */
using DG.Tweening;
using UnityEngine;

namespace Velrolia.CodyCross.Util.Animation
{
    /// <summary>
    /// Easing functions used by the tweens of the game
    /// </summary>
    public class AnimationUtil : MonoBehaviour
    {
        public static float ShowTickSpringFunction(float time, float duration, float velocity, float dampingRatio)
        {
            // The velocity and dampingRatio arguments are ignored. This variant always uses
            // initial velocity 0.3 and damping 0.6.
            return SpringFunctionInternal(time, duration, 0.3f, 0.6f);
        }

        public static float ShowPackImageSpringFunction(float time, float duration, float velocity, float dampingRatio)
        {
            return SpringFunctionInternal(time, duration, 0.6f, 0.5f);
        }

        public static float ShowPackCompleteContinueButtonSpringFunction(float time, float duration, float velocity, float dampingRatio)
        {
            return SpringFunctionInternal(time, duration, 5f, 0.5f);
        }

        public static float BounceActionWithDuration(float elapsedTime, float duration, float unused1, float unused2)
        {
            float t = elapsedTime / duration;
            float t2 = t * t;
            float t3 = t2 * t;
            // Maps t=0 to 0 and t=1 to 4-17+28-22+8 = 1. Midway it overshoots: t=0.5 gives
            // 0.125-1.0625+3.5-5.5+4 = 1.0625.
            return 4f * t3 * t2 + -17f * t2 * t2 + 28f * t3 + -22f * t2 + 8f * t;
        }

        public static EaseFunction CreateBezierCurve(Vector2 p1, Vector2 p2)
        {
            // Time is normalized to 0..1 and used directly as the curve parameter.
            return (time, duration, overshootOrAmplitude, period) => Bezier(p1, p2, time / duration);
        }

        /// <summary>
        /// Cubic bezier from (0,0) to (1,1) with the given control points, returns the y value at t
        /// </summary>
        public static float Bezier(Vector2 p1, Vector2 p2, float t)
        {
            // The result is the curve's y at parameter t, not at x = t, so the x components of p1
            // and p2 have no effect.
            Vector2 start = Vector2.zero;
            Vector2 end = Vector2.one;
            Vector2 startToP1 = Vector2.Lerp(start, p1, t);
            Vector2 p1ToP2 = Vector2.Lerp(p1, p2, t);
            Vector2 p2ToEnd = Vector2.Lerp(p2, end, t);
            Vector2 firstHalf = Vector2.Lerp(startToP1, p1ToP2, t);
            Vector2 secondHalf = Vector2.Lerp(p1ToP2, p2ToEnd, t);
            // Three rounds of linear interpolation (de Casteljau) give the cubic point. For
            // example, p1=(0,0) and p2=(1,1) give 0.5 at t=0.5.
            return Vector2.Lerp(firstHalf, secondHalf, t).y;
        }

        /// <summary>
        /// Damped spring going from 0 to 1 within the given duration
        /// </summary>
        public static float SpringFunctionInternal(float time, float duration, float velocity, float dampingRatio)
        {
            float from = 0f;
            float to = 1f;
            float distance = to - from;

            float settlingFactor;
            if (dampingRatio < 1f)
            {
                // The settling factor sets how many natural-frequency units fit in the duration.
                // Damping 0.5 gives 16, so with duration 1 the natural frequency is 16.
                settlingFactor = 8f / dampingRatio;
            }
            else if (dampingRatio == 1f)
            {
                settlingFactor = 10f;
            }
            else
            {
                settlingFactor = 12f * dampingRatio;
            }

            float naturalFrequency = settlingFactor / duration;
            // All three quantities are computed in every case but used only where valid.
            // dampedFrequency is NaN when damping is above 1, and tau1 and tau2 are NaN when it is
            // below 1.
            float dampedFrequency = naturalFrequency * Mathf.Sqrt(1f - Mathf.Pow(dampingRatio, 2f));
            float tau1 = 1f / (naturalFrequency * (dampingRatio - Mathf.Sqrt(Mathf.Pow(dampingRatio, 2f) - 1f)));
            float tau2 = 1f / (naturalFrequency * (dampingRatio + Mathf.Sqrt(Mathf.Pow(dampingRatio, 2f) - 1f)));

            float result, coefficientA, coefficientB;
            if (dampingRatio < 1f)
            {
                coefficientA = distance;
                coefficientB = (dampingRatio * naturalFrequency - velocity) * distance / dampedFrequency;
                // At time 0 the exponential is 1 and the sine term vanishes, so the result is 1 -
                // distance = 0. It then oscillates toward 1, decaying faster with higher damping.
                result = to - Mathf.Exp(-dampingRatio * naturalFrequency * time) * (coefficientA * Mathf.Cos(dampedFrequency * time) + coefficientB * Mathf.Sin(dampedFrequency * time));
            }
            else if (dampingRatio == 1f)
            {
                coefficientA = distance;
                coefficientB = (naturalFrequency - velocity) * distance;
                // Critically damped case: there is no oscillation, and it reaches 1 without
                // overshooting unless the initial velocity is large.
                result = to - Mathf.Exp(-dampingRatio * naturalFrequency * time) * (coefficientA + coefficientB * time);
            }
            else
            {
                coefficientA = tau1 * tau2 / (tau1 - tau2) * distance * (1f / tau2 - velocity);
                coefficientB = tau1 * tau2 / (tau2 - tau1) * distance * (1f / tau1 - velocity);
                // Overdamped case: two decaying exponentials with time constants tau1 and tau2
                // approach 1 without oscillating.
                result = to - coefficientA * Mathf.Exp(-time / tau1) - coefficientB * Mathf.Exp(-time / tau2);
            }

            return result;
        }
    }
}
