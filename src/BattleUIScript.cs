/*
 * Empty Unity component whose Start and Update hooks do nothing each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleUIScript : MonoBehaviour 
{
	void Start () {
		
	}
	
	void Update () {
	
	}
}
