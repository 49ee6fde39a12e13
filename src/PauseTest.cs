/*
 * Each Fire1 press flips both heads' active states, swapping which one shows if they start
 * opposite.
 */
using UnityEngine;

using UnityEngine.VR;

namespace Oblerio {
public class PauseTest : MonoBehaviour
{
	public GameObject Head1;
	public GameObject Head2;

	void Update()
	{
		if (Input.GetButtonDown("Fire1"))
		{
			Head1.SetActive(!Head1.activeSelf);
			Head2.SetActive(!Head2.activeSelf);
		}
	}
}
}
