/*
 * Declares a controller for Steam with no members of its own.
 */
using UnityEngine;

public class AchievementsControllerSteam : AchievementsControllerBase
{
}
