/*
 * Singleton, reached through ISN_Singleton, offering calls that take a URL for streaming or
 * YouTube video.
 */
using UnityEngine;

public class IOSVideoManager : ISN_Singleton<IOSVideoManager> {


	public void PlayStreamingVideo(string url) {
		
	}
	
	public void OpenYouTubeVideo(string url) {
	
	}
	
	
	
}
