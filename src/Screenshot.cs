/*
 * One second after Awake, turns cameraParent step by step and saves a PNG of this object's camera
 * view at each step. Each shot renders the camera into a temporary render texture of its pixel
 * size and copies that into a new texture. It then restores the camera and the active render
 * target before the temporary one is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using UnityEngine.SceneManagement;

public class Screenshot : MonoBehaviour
{
    
    
    public Transform cameraParent;
    [Range(-10f, 10f)]
    public int deltaAngle = -1;
    public int shotsToTake = 5;

    Vector3 currentRotation = Vector3.zero;

    private void Awake()
    {

        Invoke("MakePhotoSession", 1f);
    }

    public Texture2D TakeScreenshot()
    {
        return MakeScreenshot();
    }
    Texture2D MakeScreenshot()
    {

        Camera cam = GetComponent<Camera>();

        // The size follows the camera's pixel rect, so the image matches its current viewport
        // resolution.
        int width = cam.pixelWidth;
        int height = cam.pixelHeight;
        RenderTexture rt = new RenderTexture(width, height, 32);
        cam.targetTexture = rt;

        Texture2D screenShotTexture = new Texture2D(width, height, TextureFormat.ARGB32, false);
        cam.Render();
        RenderTexture.active = rt;
        screenShotTexture.ReadPixels(new Rect(0, 0, width, height), 0, 0);

        screenShotTexture.Apply();
        // Both targets are reset, or the camera would keep drawing into a destroyed texture and
        // later ReadPixels calls would read from it.
        cam.targetTexture = null;
        RenderTexture.active = null;
        Destroy(rt);

        // The caller owns the returned texture and must destroy it.
        return screenShotTexture;

    }


    [ContextMenu("TakePicture")]
    public void MakePhotoSession()
    {
        StartCoroutine(PhotoSession());
    }
    public IEnumerator PhotoSession()
    {
        yield return null;

        if (cameraParent == null)
        {
            yield break;
        }



        currentRotation = cameraParent.rotation.eulerAngles;




        for (int i = 0; i < shotsToTake; i++)
        {
            // The path is relative to the working directory, e.g. scene Track1 with i = 2 gives
            // Assets/Track1_2.png, and an existing file is overwritten; the texture is destroyed
            // right after saving.
            Destroy(SaveScreenshotToFile("Assets/" + SceneManager.GetActiveScene().name + "_" + i + ".png"));

            yield return new WaitForSeconds(.1F);
            // With deltaAngle -1 and 5 shots, images are taken at yaw offsets 0, -1, -2, -3 and -4
            // degrees, and the parent ends at -5.
            currentRotation += Vector3.up * deltaAngle;
            cameraParent.rotation = Quaternion.Euler(currentRotation);
        }


    }
    public Texture2D SaveScreenshotToFile(string fileName)
    {

        Texture2D tex = MakeScreenshot();

        var bytes = tex.EncodeToPNG();

        File.WriteAllBytes(fileName, bytes);

        return tex;
    }
}
