/*
 * A seat button that remembers its starting position and spawns the local player there through
 * GameManager once, then hides and disables itself. AI seats are disabled at Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class Seat : MonoBehaviour
{
    public bool AI;
    public int id;
    public bool sitting;
    public Vector3 spawnPos = Vector3.zero;

    private void Start()
    {
        spawnPos = transform.position;
        if(AI){
            DisableSeat();
        }
    }

    public void SpawnToSeat(){
		// The sitting flag makes repeat clicks do nothing.
		if(!sitting){
			Debug.Log("SpawnToSeat called");
        	FindObjectOfType<GameManager>().SpawnPlayerToSeat(this.spawnPos, id);
			sitting = true;
			DisableSeat();
		}
    }

    public void DisableSeat(){
        GetComponent<Image>().enabled = false;
        GetComponent<Button>().enabled = false;
    }
}
