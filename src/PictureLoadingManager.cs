/*
 * Loads a list of image URLs as parallel coroutines and reports each sprite together with its
 * index in the list. Nothing loads unless the social network is logged in. Callbacks arrive in
 * completion order, not list order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TabTale;

public class PictureLoadingManager
{
	public delegate void CallbackEventHandler (Sprite sprite, int index);


	[Inject]
	public RemoteImageService remoteImageService { get; set; }

	[Inject]
	public ISocialNetworkService socialNetwork { get; set; }



	[Inject]
	public IRoutineRunner routineRunner { get; set; }


	public void LoadImages(List<string> urls, CallbackEventHandler loadingFinishedCallback)
	{
		if(this.socialNetwork.IsLoggedIn)
		{
			for(int i=0;i<urls.Count;i++)
				routineRunner.StartCoroutine (LoadImage(urls[i], i, loadingFinishedCallback));
		}
	}
		
	
	IEnumerator LoadImage(string photoUrl, int index, CallbackEventHandler loadingFinishedCallback) {
		Sprite loadedSprite = null;

			// A null or empty URL gets no callback at all, so that index is never reported.
			if (!string.IsNullOrEmpty(photoUrl))
			{
				WWW www = remoteImageService.getCachedWWW(photoUrl);
				yield return www;
				
				// If no WWW is returned, the callback still fires, with a null sprite.
				if (www != null) {
					Texture2D tex = www.texture;
					
					// Uses the whole texture with a centered pivot.
					loadedSprite = Sprite.Create (tex, new Rect (0, 0, tex.width, tex.height), 
					                                     new Vector2 (0.5f, 0.5f));
				}
			
				if (loadingFinishedCallback != null)
				{
					loadingFinishedCallback(loadedSprite, index);
				}							
			}
	}
}
