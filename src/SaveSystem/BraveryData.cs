/*
 * Bravery progression kept in the save. Points earn levels, and each level grants one point to
 * spend on a bonus chosen from random offers. Some learned bonuses can become moonblessed and so
 * survive death. Events report point, level and bonus changes. Thresholds, chances and bonus
 * definitions come from CloningSystemSettings. As a struct, changes made on a copy do not reach
 * the stored value, while the lists are shared between copies.
 */
using static Constants;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SaveSystem
{
    [Serializable]
    public struct BraveryData
    {
        public int BraveryLevel;
        public int BraveryPoints;
        public int BraveryPointsLeftToUse;
        /// <summary>
        /// Each slot holds an index into BraveryBonusEffects, or -1 when there are fewer eligible
        /// bonuses than slots; the array's length sets how many offers are made.
        /// </summary>
        public int[] BraveryBonusesAvailableToLearn;
        /// <summary>
        /// Indices into BraveryBonusEffects in the order they were learned; a stacked bonus appears
        /// once per stack.
        /// </summary>
        public List<int> BraveryBonusesActive;
        /// <summary>
        /// Positions in BraveryBonusesActive, not bonus indices, marking which learned bonuses
        /// survive death.
        /// </summary>
        public List<int> MoonblessedActiveBonuses;

        public event Action<int, int> OnPointsChanged;
        public event Action<int, int> OnLevelChanged;
        public event Action<UnitModifierBase, int> OnBonusAdded;

        /// <summary>
        /// Derived, so it is not serialized. The per-level table is indexed by the current level,
        /// and GoToNextLevel reads it after raising the level, so it is read up to index
        /// BraveryMaxLevel.
        /// </summary>
        [JsonIgnore]
        public int BraveryPointsToNextLevel => AssetDatabaseSO.Instance.CloningSystemSettings.BraveryPointsPerLevel[BraveryLevel];

        /// <summary>
        /// Spends one point, records the bonus and registers its modifier on the player's pawn. The
        /// event receives the position of the new entry. New offers are drawn only while points
        /// remain, so spending the last point leaves the old offers in the array.
        /// </summary>
        public void ApplyBonus(int index)
        {
            BraveryPointsLeftToUse--;

            var bonuses = AssetDatabaseSO.Instance.CloningSystemSettings.BraveryBonusEffects;
            BraveryBonusesActive.Add(index);
            var modifier = bonuses[index].Effect;
            SceneController.Instance.Player.PlayerPawn.ModifierController.RegisterModifierSelf(modifier);
            OnBonusAdded?.Invoke(modifier, BraveryBonusesActive.Count-1);

            if (BraveryPointsLeftToUse > 0)
            {
                GenerateNewRandomPicks();
            }
        }

        public void GenerateNewRandomPicks()
        {
            // A bonus is eligible while its active count is below MaxStacks. For example, with
            // MaxStacks 2 and active [3, 3, 1], bonus 3 is excluded and bonus 1 is still eligible.
            var allBonuses = AssetDatabaseSO.Instance.CloningSystemSettings.BraveryBonusEffects;
            var possibleBonuses = new List<int>();
            for (int allBonusesInd = 0; allBonusesInd < allBonuses.Length; allBonusesInd++)
            {
                var maxCount = allBonuses[allBonusesInd].MaxStacks;
                var currentCount = 0;
                for (int activeBonusesInd = 0; activeBonusesInd < BraveryBonusesActive.Count; activeBonusesInd++)
                {
                    if (BraveryBonusesActive[activeBonusesInd] == allBonusesInd)
                    {
                        currentCount++;
                    }
                }

                if (currentCount < maxCount)
                {
                    possibleBonuses.Add(allBonusesInd);
                }
            }

            // Each slot gets a distinct eligible bonus, redrawing on repeats. A slot is filled
            // only when its index is below the eligible count, so an unused choice always remains
            // and the redraw ends. For example, 3 slots with eligible {0, 4} give two distinct
            // picks and -1 in the last slot.
            for (int choiceInd = 0; choiceInd < BraveryBonusesAvailableToLearn.Length; choiceInd++)
            {
                int chosenAllBonusInd;
                var ensureNoDuplicates = true;
                if (choiceInd >= possibleBonuses.Count)
                {
                    // Won't fit!
                    BraveryBonusesAvailableToLearn[choiceInd] = -1;
                }
                else
                {
                    do
                    {
                        ensureNoDuplicates = true;

                        chosenAllBonusInd = UnityEngine.Random.Range(0, possibleBonuses.Count);
                        chosenAllBonusInd = possibleBonuses[chosenAllBonusInd];
                        for (int prevInd = 0; prevInd < choiceInd; prevInd++)
                        {
                            if (BraveryBonusesAvailableToLearn[prevInd] == chosenAllBonusInd)
                            {
                                ensureNoDuplicates = false;
                            }
                        }
                    } while (!ensureNoDuplicates);
                    BraveryBonusesAvailableToLearn[choiceInd] = chosenAllBonusInd;
                }
            }
        }

        public void AddPoints(int points)
        {
            // Points are ignored while not playing as the original, at max level, or before the
            // bravery system is active.
            if (!SceneController.Instance.PlayingAsOriginal)
            {
                return;
            }

            if (BraveryLevel == AssetDatabaseSO.Instance.CloningSystemSettings.BraveryMaxLevel)
            {
                return;
            }

            if (!TutorialController.Instance.BraverySystemActive)
            {
                return;
            }

            BraveryPoints += points;
            var gotNextLevel = false;
            var toNextLevel = BraveryPointsToNextLevel;
            // At most one level is gained per call, and any excess is dropped because
            // GoToNextLevel sets points to 0. For example, 8 of 10 plus 5 reaches the next level
            // at 0 points, not 3. On a level-up, OnPointsChanged is raised by GoToNextLevel
            // instead, so it fires only once.
            if (BraveryLevel < AssetDatabaseSO.Instance.CloningSystemSettings.BraveryMaxLevel && BraveryPoints >= toNextLevel)
            {
                GoToNextLevel();
                gotNextLevel = true;
            }
            if (!gotNextLevel)
            {
                OnPointsChanged?.Invoke(BraveryPoints, toNextLevel);
            }
        }

        public void GoToNextLevel()
        {
            // The chance is read for the level being left, before the increment.
            var toMoonbless = AssetDatabaseSO.Instance.CloningSystemSettings.BraveryMoonblessingChancePerLevel[BraveryLevel];
            Debug.Log($"chance to moonbless: {toMoonbless}");

            BraveryPoints = 0;
            BraveryLevel++;
            BraveryPointsLeftToUse++;
            Debug.Log($"bravery new level: {BraveryLevel}");

            // Blessing needs more active bonuses than blessed ones, so an unblessed position
            // exists and the redraw loop below can end.
            if (BraveryBonusesActive.Count > MoonblessedActiveBonuses.Count)
            {
                var chance = UnityEngine.Random.Range(0.0f, 1.0f);
                if (chance < toMoonbless)
                {
                    var bonusesIndex = UnityEngine.Random.Range(0, BraveryBonusesActive.Count);
                    while (MoonblessedActiveBonuses.Contains(bonusesIndex))
                    {
                        bonusesIndex = UnityEngine.Random.Range(0, BraveryBonusesActive.Count);
                    }
                    MoonblessedActiveBonuses.Add(bonusesIndex);
                    Debug.Log($"moonblessed index: {bonusesIndex}");
                }
            }

            // Offers are rolled only when this level-up brings the unspent points to one; with
            // more unspent points, the offers already shown are kept.
            if (BraveryPointsLeftToUse == 1)
            {
                GenerateNewRandomPicks();
            }

            OnLevelChanged?.Invoke(BraveryLevel, BraveryPointsLeftToUse);
            OnPointsChanged?.Invoke(BraveryPoints, BraveryPointsToNextLevel);

            Singleton<MoonscarsUI.ScreenUIController>.Instance.ShowAnnouncement(BraveryLevel < 4 ?
                MoonscarsUI.AnnouncementsController.EAnnouncementType.BraveryLevelUpUpdate :
                MoonscarsUI.AnnouncementsController.EAnnouncementType.MoonblessingLevelUpUpdate);

            // Check for Moonhunger on level-up
            if (BraveryLevel == AssetDatabaseSO.Instance.CloningSystemSettings.MoonhungerBraveryLevelRequired)
            {
                // The moonhunger announcement is shown only on reaching exactly the required
                // level, while moonhunger is not yet active in the world data and the scene
                // controller's check passes.
                if (!SaveSystem.SavesHandler.ActiveSave.WorldData.MoonhungerActive)
                {
                    // Double check integrity
                    if (SceneController.Instance.GetFlagsForFirstMoonhungerValidated())
                    {
                        Singleton<MoonscarsUI.ScreenUIController>.Instance.ShowAnnouncement(MoonscarsUI.AnnouncementsController.EAnnouncementType.MoonThreatOn);
                    }
                }
            }
        }

        /// <summary>
        /// Points and unspent points always return to 0. A non-death reset clears everything. On
        /// death, only moonblessed bonuses stay and the level equals how many there were: active
        /// [2, 5, 7] with blessed positions {0, 2} keeps [2, 7] at level 2.
        /// </summary>
        public void ResetBravery(bool dueToDeath = true)
        {
            BraveryPoints = 0;
            if (!dueToDeath)
            {
                BraveryLevel = 0;
                BraveryBonusesActive.Clear();
                MoonblessedActiveBonuses.Clear();
            }
            else
            {
                BraveryLevel = MoonblessedActiveBonuses.Count;
                // Removing from the end keeps the lower positions valid while they are compared
                // with the blessed positions.
                for (int i = BraveryBonusesActive.Count - 1; i >= 0; i--)
                {
                    if (!MoonblessedActiveBonuses.Contains(i))
                    {
                        BraveryBonusesActive.RemoveAt(i);
                    }
                }

                // The kept bonuses have shifted positions, so the old positions are dropped and
                // those bonuses can be blessed again on later level-ups.
                MoonblessedActiveBonuses.Clear();
            }
            BraveryPointsLeftToUse = 0;

            OnLevelChanged?.Invoke(BraveryLevel, BraveryPointsLeftToUse);
            OnPointsChanged?.Invoke(BraveryPoints, BraveryPointsToNextLevel);
        }

    }
}
