/*
 * Forwards an animation-event callback to OnTransformationDone subscribers and, on Start, shows
 * the boss health bar with Wanda's localized name.
 */
using System;
using MoonscarsUI;
using UnityEngine;

public class UnitControllerBossWanda1 : UnitController
{
    public event Action OnTransformationDone;
    
    
    private void OnAnimationCallbackTransformDone()
    {
        OnTransformationDone?.Invoke();
    }
    
    protected override void Start()
    {
        base.Start();
        
        var bossName = Constants.Localization.BossNamesTerms[Constants.EBossNames.Wanda];
        Singleton<ScreenUIController>.Instance.ShowUnitHealthbar(this, bossName.ToLocalized());
    }
}
