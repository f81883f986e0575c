using UnityEngine;
using HyperCasual;

public class DebugController : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
        if(Input.GetKeyDown(KeyCode.Z)) {
            StateManager.Instance.ShiftTo(StateManager.Game);
        }

        if(Input.GetKeyDown(KeyCode.X)) {
            StateManager.Instance.ShiftTo(StateManager.Title);
        }
	}
}
