/*
 * Counts spending of one configured currency: each decrease in its balance adds the amount lost to
 * progress.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Achievement_CurrencySpent", menuName = "Achievements/Currency Spent")]
public class AchievementCurrencySpent : AchievementBase
{
    [SerializeField]
    private Constants.Progression.ECurrencyType _currencyType = default;

    public void CurrencyChanged(Constants.Progression.ECurrencyType currencyType, int previous, int current)
    {
        if (_completed)
        {
            return;
        }

        if (currencyType != _currencyType)
        {
            return;
        }

        // Example: previous 50, current 30 gives diff -20 and adds 20; gains and unchanged
        // balances add nothing.
        int diff = current - previous;
        if (diff < 0)
        {
            int add = Mathf.Abs(diff);
            IncrementProgress(add);
        }
    }
}
