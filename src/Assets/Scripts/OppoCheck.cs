using UnityEngine;

public class OppoCheck : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// The first child is shown only when TJApp.channel is "oppo".
		if(transform.childCount>0)
			transform.GetChild(0).gameObject.SetActive(TJApp.channel == "oppo");
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
