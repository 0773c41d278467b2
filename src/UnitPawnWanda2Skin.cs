/*
 * Declares a UnitPawn subclass with no members of its own.
 */
using UnityEngine;
using ClockStone;

public class UnitPawnWanda2Skin : UnitPawn
{
}
