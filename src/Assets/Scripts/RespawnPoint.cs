/*
 * A spawn spot for one team: a player whose team matches is moved onto its transform and then
 * respawned.
 */
using UnityEngine;

public class RespawnPoint : MonoBehaviour {

	public int team = 1;

	public bool IsValidForPlayer ( GameCharacterController controller ) {
		return controller.team == team;
	}

	public void UseRespawnPoint ( GameCharacterController controller ) {
		controller.SetPlayerPositionFromTransform( transform );
		controller.OnRespawn();
	}
}
