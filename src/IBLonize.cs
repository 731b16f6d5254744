/*
 * On an F5 press, renders the camera into a cubemap and writes each of its six faces to a PNG
 * under the project's data folder, reusing one texture made in Start to carry each face's pixels.
 */
using System.IO;
using UnityEngine;

public class IBLonize : MonoBehaviour
{
    public Cubemap cubeRT;
    public Camera camera;

    private Texture2D _texture;

    void LateUpdate()
    {
        if (Input.GetKeyDown(KeyCode.F5) && cubeRT != null && camera != null)
        {
            camera.enabled = true;
            camera.RenderToCubemap(cubeRT);

            CubemapFace[] faces = new CubemapFace[] { CubemapFace.NegativeX, CubemapFace.NegativeY, CubemapFace.NegativeZ, CubemapFace.PositiveX, CubemapFace.PositiveY, CubemapFace.PositiveZ };
            CubemapFace face;
            for (int i = 0; i < 6; i++)
            {
                face = faces[i];
                _texture.SetPixels(cubeRT.GetPixels(face));
                byte[] bytes = _texture.EncodeToPNG();
                // A cubemap named Sky gives files such as SkyNegativeX.png in ArtSources/Tex.
                string filename = Application.dataPath + "/ArtSources/Tex/" + cubeRT.name+face.ToString()+".png";
                File.WriteAllBytes(filename, bytes);
                Debug.Log("!! CB Dumped: " + filename);
            }
        }
    }
    
    void Start()
    {
        if (cubeRT != null)
        {
            // Square because every cube face is width by width; stays null when no cubemap is set
            // at Start.
            _texture = new Texture2D(cubeRT.width, cubeRT.width, TextureFormat.RGB24, false);
        }
    }
    
    void Update()
    {

    }
}
