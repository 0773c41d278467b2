/*
 * Moves the arena camera through the fight: on spawn it adds the player to the camera zone's
 * tracked targets, in stage 1 it slides the bound markers to their stage-1 positions, and on boss
 * death it clears the zone and destroys its own object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossInfantCameraController : MonoBehaviour
{
	[SerializeField] private CameraZoneArena _cameraZone;
	[SerializeField] private Transform _camBoundsLB;
	[SerializeField] private Transform _camBoundsRT;
	[SerializeField] private Transform _camBoundsLB_Stage1;
	[SerializeField] private Transform _camBoundsRT_Stage1;

	[SerializeField] private float _camBoundsMoveDuration = 3.0f;

	public void BossSpawned()
	{
		PlayerController player = SceneController.Instance.Player;
		_cameraZone.AddTargetTrack(player.transform);
	}

	public void BossStage1()
	{
		StartCoroutine(CBoundsMove());
	}

	public void BossDeath()
	{
		Clear();
	}

	private void Clear()
	{
		_cameraZone.Clear();
		Destroy(gameObject);
	}

	/// <summary>
	/// Lerps both bound markers by elapsed time: with a 3 s duration, 1.5 s in gives a ratio of
	/// 0.5, halfway. After the loop the markers are set to the end points so they land exactly
	/// there.
	/// </summary>
	private IEnumerator CBoundsMove()
	{
		float timeStart = Time.time;
		float timeEnd = timeStart + _camBoundsMoveDuration;

		Vector2 startPosLB = _camBoundsLB.position;
		Vector2 startPosRT = _camBoundsRT.position;

		Vector2 endPosLB = _camBoundsLB_Stage1.position;
		Vector2 endPosRT = _camBoundsRT_Stage1.position;

		while (Time.time <= timeEnd)
		{
			float ratio = Mathf.InverseLerp(timeStart, timeEnd, Time.time);

			_camBoundsLB.position = Vector2.Lerp(startPosLB, endPosLB, ratio);
			_camBoundsRT.position = Vector2.Lerp(startPosRT, endPosRT, ratio);

			yield return null;
		}

		_camBoundsLB.position = endPosLB;
		_camBoundsRT.position = endPosRT;
	}
}
