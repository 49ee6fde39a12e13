/*
 * Collects all SpawnPoint-tagged objects into Points at Start, replacing any assigned array.
 */
using UnityEngine;

namespace Oblerio
{
	public class SpawnPoints : MonoBehaviour 
	{
	  public GameObject[] Points;
		
		void Start () 
		{
	    Points = GameObject.FindGameObjectsWithTag("SpawnPoint");
		}
	}
}
