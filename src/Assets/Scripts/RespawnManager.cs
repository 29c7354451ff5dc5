/*
 * Every respawnTimerDelay seconds of level time, each player that reports ready gets the first
 * respawn point in list order that accepts it. Both lists are rebuilt from the "Player" and
 * "Respawn" tags at Start and whenever the Update methods are called again.
 */
using UnityEngine;
using System.Collections.Generic;

public class RespawnManager : MonoBehaviour {

	public List<GameCharacterController> playerControllers = new List<GameCharacterController>();
	public List<RespawnPoint> respawnPoints = new List<RespawnPoint>();
	
	public float respawnTimerDelay = 10.0f;
	
	private float mLastRespawnTimestamp;

	// Use this for initialization
	void Start () {
		UpdatePlayerList();
		
		UpdateRespawnList();
	}
	
	// Update is called once per frame
	void Update () {
		// The timestamp starts at 0, so with the default delay the first check comes about 10
		// seconds into the level.
		if( Time.timeSinceLevelLoad - mLastRespawnTimestamp > respawnTimerDelay ) {
			mLastRespawnTimestamp = Time.timeSinceLevelLoad;
			
			CheckForRespawn();
		}
	}
	
	public void CheckForRespawn () {
		foreach( GameCharacterController controller in playerControllers ) {
			if( controller.ReadyToRespawn() ) {
				foreach( RespawnPoint point in respawnPoints ) {
					if( point.IsValidForPlayer( controller )) {
						point.UseRespawnPoint( controller );
						
						// Stopping at the first accepting point gives each player one point per
						// check.
						break;
					}
				}
			}
		}
	}
	
	public void UpdatePlayerList () {
		playerControllers.Clear();
		
		GameObject[] players = GameObject.FindGameObjectsWithTag( "Player" );
		
		foreach( GameObject player in players ) {
			playerControllers.Add( player.GetComponent<GameCharacterController>() );
		}
	}
	
	public void UpdateRespawnList () {
		respawnPoints.Clear();
		
		GameObject[] points = GameObject.FindGameObjectsWithTag( "Respawn" );
		
		foreach( GameObject point in points ) {
			respawnPoints.Add( point.GetComponent<RespawnPoint>() );
		}
	}
}
