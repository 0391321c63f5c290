using UnityEngine;

public class WaterloggingManage : MonoBehaviour {

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void Deletewaterlogging()
    {
        // Removes the whole GameObject, not just this component.
        Destroy(gameObject);
    }
}
