/*
 * Keeps one StartGameButton for each open game found by GameDiscovery, keyed by the game's IP.
 * Start builds buttons for games already known, then subscribes to the created and removed events.
 * OnDestroy unsubscribes, so the discovery object no longer calls into a destroyed list.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Oblerio
{
    /// Displays a list of open games on the network, allows to join them
    public class OpenGamesList : MonoBehaviour
    {
        public GameObject ButtonPrefab;

        GameDiscovery discovery;
        Dictionary<string, StartGameButton> buttons = new Dictionary<string, StartGameButton>();

        void Start()
        {
            discovery = FindObjectOfType<GameDiscovery>();

            foreach (var pair in discovery.OpenGames)
            {
                GameCreated(pair.Value);
            }

            discovery.GameCreated += GameCreated;
            discovery.GameRemoved += GameRemoved;
        }

        void OnDestroy()
        {
            if (discovery != null)
            {
                discovery.GameCreated -= GameCreated;
                discovery.GameRemoved -= GameRemoved;
            }
        }

        void GameCreated(GameDiscovery.OpenGame game)
        {
            Debug.Log("[OpenGamesList] GameCreated: " + game.Name + " (" + game.Level + ")");
            // A game whose IP already has a button is ignored, so its label keeps the first name
            // and level seen.
            if (!buttons.ContainsKey(game.IP))
            {
                var buttonGO = Instantiate(ButtonPrefab);

                // Passing false keeps the prefab's local layout instead of its world position
                // under the list.
                buttonGO.transform.SetParent(transform, false);
                var button = buttonGO.GetComponent<StartGameButton>();
                button.GameInfo = game;
                button.GetComponentInChildren<Text>().text = "Join Game:\n" + game.Name + "\n" + game.Level;
                buttons.Add(game.IP, button);
            }
        }

        void GameRemoved(GameDiscovery.OpenGame game)
        {
            Debug.Log("[OpenGamesList] GameRemoved: " + game.Name + " (" + game.IP + ")");
            // Removing an IP that has no button does nothing.
            if (buttons.ContainsKey(game.IP))
            {
                Destroy(buttons[game.IP].gameObject);
                buttons.Remove(game.IP);
            }
        }
    }
}
