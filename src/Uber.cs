using UnityEngine;

public class Uber : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
		uberMat = Resources.Load("Uber", typeof(Material)) as Material;
		uberLights = GameObject.FindGameObjectsWithTag("uber_light");
		mainCam = GameObject.FindGameObjectWithTag("MainCamera");
		cubeCam = new GameObject("CubeCam", typeof(Camera));
		// Layer 13 is left out so the skysphere is not captured into the reflection.
		cubeCam.GetComponent<Camera>().cullingMask = ~(1 << 13);	// exclude skysphere layer
		// Allocated but never read.
		camCubemap = new Cubemap(256, TextureFormat.RGB24,true);
		cubeRT = new RenderTexture(256,256, 16);
		cubeRT.isCubemap = true;
		cubeRT.useMipMap = true;
	}

	// Update is called once per frame
	void Update () 
	{
		uberMat.SetTexture("_SpecEnv", cubeRT);
	}
	
	// keep these updates last, try to keep the cubeCam rendering after shadows but before main rendering
	void LateUpdate()
	{
		cubeCam.SetActive(true);
		cubeCam.transform.position = mainCam.transform.position;
		cubeCam.transform.rotation = Quaternion.identity;
		// Renders one face per frame, so a full cubemap refresh takes six frames.
		cubeCam.GetComponent<Camera>().RenderToCubemap(cubeRT, 1 << cubeFace); 
		if (++cubeFace >= 6)
		{
			cubeFace = 0;
		}
		cubeCam.SetActive(false);
	}

	void OnDestroy()
	{
		Destroy(cubeCam);
		Destroy(cubeRT);
		Destroy(camCubemap);
	}
	
	GameObject[] uberLights;
	Cubemap camCubemap;
	Material uberMat;
	GameObject mainCam;
	GameObject cubeCam;
	RenderTexture cubeRT;
	int cubeFace;
}
