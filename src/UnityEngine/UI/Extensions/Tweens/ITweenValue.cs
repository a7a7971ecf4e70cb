/*
 * Tween target contract: apply a percentage, report duration, time-scale, validity, finish.
 */
namespace UnityEngine.UI.Extensions.Tweens
{
    interface ITweenValue
    {
        void TweenValue(float floatPercentage);

        bool ignoreTimeScale { get; }
        float duration { get;  }

        bool ValidTarget();
        void Finished();
    }
}
