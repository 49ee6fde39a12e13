/*
 * Immediate-mode menu on top of MatchDiscovery. It starts polling on load, then draws a Create
 * Room button and one button per listed match, and it stops polling before creating or joining.
 * When a created match is ready, it sets MP-01 as the online scene and starts hosting.
 */
using UnityEngine;
using UnityEngine.Networking.Match;
using UnityEngine.Networking;

namespace Oblerio
{
public class TpsMatchDiscovery : MonoBehaviour {

    private MatchDiscovery discovery;
    private NetworkManager2 manager;

	// Use this for initialization
	void Start () {

        manager = GetComponent<NetworkManager2>();
        discovery = GetComponent<MatchDiscovery>();

        discovery.MatchCreated += MatchCreated;

        discovery.StartMatchList();
	}

    private void MatchCreated() {
        manager.onlineScene = "MP-01";
        manager.StartHost();
    }
	
	void OnGUI () {
        if (GUILayout.Button("Create Room")) {
            discovery.StopMatchList();
            discovery.CreateMatch("MP-01");
        }

        if(discovery.MatchList.Count > 0)
            GUILayout.Label("Current rooms");

        foreach(var match in discovery.MatchList) {
            if(GUILayout.Button(match.name)) {
                discovery.StopMatchList();
                discovery.JoinMatch(match);
            }
        }
	}
}
}
