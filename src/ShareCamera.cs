/*
 * Captures a 760 by 760 image of the assigned camera's view and saves it as a PNG at a fixed path
 * under persistent data, returning that path. Awake sets the singleton and builds the path, so
 * StartCapture must run after Awake.
 */
using UnityEngine;

public class ShareCamera : MonoBehaviour {

	public Camera camera;
	//截取圖片   格式請自己修改

	private static ShareCamera _instance;

	string imgPath;

	public static ShareCamera Instance
	{
		get{
			return _instance;
		}
	}

	void Awake()
	{
		imgPath = Application.persistentDataPath + "/Screenshot.png";
		_instance = this;
	}

	/**
	 *开始截屏 转图片
	 * 
	 **/
	public string StartCapture () {
		
		// With no camera the path is returned without writing, so any earlier image at that path
		// remains.
		if (camera == null)
		{
			return imgPath;
		}

		float w = 760;
		float h = 760;
		int x = (int)((camera.pixelWidth - w) / 2.0f);
		int y = (int)((camera.pixelHeight - h) / 2.0f);
		
		print(camera.pixelWidth + "," + camera.pixelHeight);
		
		print(Screen.width + "," + Screen.height);
		
		print("dest " + x + "," + y);
		
		if (camera != null)
		{
			CaptureCamera (camera, new Rect (0, 0, w, h));
		}

		return imgPath;
	}

	Texture2D CaptureCamera(Camera camera, Rect rect)
	{
		
		// The camera renders off screen into a temporary texture, which is made active so
		// ReadPixels copies from it. Both bindings are then cleared and the texture destroyed.
		RenderTexture tmp = new RenderTexture((int)rect.width, (int)rect.height, 0);
		
		camera.targetTexture = tmp;
		
		camera.Render();
		
		RenderTexture.active = tmp;
		
		Texture2D screenShot = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
		
		screenShot.ReadPixels(rect, 0, 0);
		
		screenShot.Apply();
		
		camera.targetTexture = null;

		RenderTexture.active = null;
		
		Destroy(tmp);

		byte[] bytes = screenShot.EncodeToPNG();
		string filename = imgPath;
		// Each capture overwrites the same file.
		System.IO.File.WriteAllBytes(filename, bytes);
		Debug.Log(string.Format("截屏了一张照片: {0}", filename));
		
		
		return screenShot;
	}
}
