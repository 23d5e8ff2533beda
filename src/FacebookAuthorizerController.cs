/*
 * Posts a photo or a feed story to Facebook, logging in first when needed. Each public post call
 * stores its payload and handlers. If there is no session, it queues the matching send and calls
 * LogIn, which initializes the SDK when needed, re-enters itself from onInitComplete and then asks
 * for publish permission. After login the user's first name is fetched, and only then does the
 * queued send run. The handler fields are shared across the whole controller, and the static
 * FacebookController passes every call to the singleton instance.
 */
using UnityEngine;
using Facebook.MiniJSON;
using System;
using System.Collections;
using System.Collections.Generic;

public class FacebookAuthorizerController : SingletonMonoBehaviour<FacebookAuthorizerController>
{
	public Action<string, object> OnPictureUploadedSuccessfully;
	public Action OnFailCommunication;

	public bool disabled;
	public string applicationId;
	
	[Obsolete,HideInInspector]
	public string previousAccessToken;
	
	public string FacebookUser
	{
		get;
		private set;
	}
	
	/// <summary>
	/// Run once after SDK init completes; LogIn sets it to itself so the second pass takes the
	/// login branch.
	/// </summary>
	private Action toCallOnInitSuccess;
	/// <summary>
	/// The queued send, UploadImage or PostMessage, which FirstNameCallback runs after login; each
	/// post call resets it, so only the latest request is queued.
	/// </summary>
	private Action toCallOnLoginSuccess;
	
	private ImageData imgData;
	private PostData postData;
	
	public string urlSchemeSuffix = string.Empty;
	
	protected override void OnDestroy()
	{
		// Ends any Facebook session when this object is destroyed.
		if(FB.IsLoggedIn)
		{
			FB.Logout();
		}
	}
	
	public bool IsInitialized()
	{
		return FB.IsInitialized;
	}
	
	public void LogIn()
	{
		// Cleared on every entry, so when LogIn is re-entered from onInitComplete the queued
		// callback is already gone and cannot fire twice.
		toCallOnInitSuccess = null;
		
		if(!FB.IsInitialized)
		{
			toCallOnInitSuccess = LogIn;
			
			initFacebookSession();
		}
		else
		{
			// Asks for publish permission; LoginCallback continues the chain.
			FB.Login( "publish_actions", LoginCallback );
		}
	}

	void initFacebookSession()
	{
		if(!FB.IsInitialized)
		{
			FB.Init(onInitComplete, this.applicationId, true, true, true, false, true, null, null );
		}
	}

	void onInitComplete()
	{
		if(toCallOnInitSuccess != null)
		{
			toCallOnInitSuccess();
		}
	}
	
	void LoginCallback(FBResult result)
	{
		// Success is judged by FB.IsLoggedIn rather than by result.Error; the failure handler is
		// invoked once and then cleared.
		if(!FB.IsLoggedIn)
		{
			if(OnFailCommunication != null)
			{
				OnFailCommunication();
				OnFailCommunication = null;
			}
		}
		else
		{
			// Fetches only the first_name field; FirstNameCallback then fires the queued send.
			FB.API ("/me?fields=first_name", Facebook.HttpMethod.GET, FirstNameCallback);
		}
	}
	
	void FirstNameCallback(FBResult result)
	{
		if(!FB.IsLoggedIn)
		{
			if(OnFailCommunication != null)
			{
				OnFailCommunication();
				OnFailCommunication = null;
			}
		}
		else
		{
			// Expects a JSON object that contains first_name; a failed request leaves the name
			// unknown, and the pending post still runs.
			var dict = Json.Deserialize(result.Text) as IDictionary;
			// The non-generic indexer yields null for a missing key rather than throwing, so a
			// response without first_name is skipped.
			if(dict != null && dict["first_name"] != null)
			{
				FacebookUser = dict["first_name"].ToString();
				print ("Logged in as: "+FacebookUser);
			}
			
			if(toCallOnLoginSuccess != null)
			{
				toCallOnLoginSuccess();
			}
		}
	}
	
	public void _UploadImageToFacebook(byte[] imageData, string caption, Action<string, object> OnSuccess = null, Action OnFail = null)
	{
		// Replaces the handlers of any earlier request; the last caller's failure handler is the
		// one that login failures reach.
		OnPictureUploadedSuccessfully = OnSuccess;
		OnFailCommunication = OnFail;
		
		toCallOnLoginSuccess = null;
		imgData = new ImageData(imageData, caption);
		
		// When not logged in, UploadImage is queued and runs after LogIn and the first-name fetch;
		// otherwise it is sent at once.
		if(!FB.IsLoggedIn)
		{
			toCallOnLoginSuccess = UploadImage;
			LogIn();
		}
		else
		{
			UploadImage();
		}
	}

	void UploadImage()
	{
		if(imgData != null)
		{
			var wwwForm = new WWWForm();
			
			wwwForm.AddField("message", imgData.imageCaption);
			// Sent as form data with the caption as message and the bytes labelled image/png.
			wwwForm.AddBinaryData("image", imgData.imageData, "image/png");
			FB.API("me/photos/", Facebook.HttpMethod.POST, ImgPostCallback, wwwForm);
		}
	}
	
	void ImgPostCallback(FBResult result)
	{
		// Cleared before the handlers run, so an upload started from inside a handler keeps its
		// data and handlers.
		imgData = null;
		
		// Only result.Error decides the outcome; each handler fires at most once, even if it
		// throws.
		if(result.Error != null)
		{
			if(OnFailCommunication != null)
			{
				var onFail = OnFailCommunication;
				OnFailCommunication = null;
				onFail();
			}
		}
		else
		{
			if(OnPictureUploadedSuccessfully != null)
			{
				var onSuccess = OnPictureUploadedSuccessfully;
				OnPictureUploadedSuccessfully = null;
				// result.Error is always null in this branch, so success handlers receive null and
				// the response text.
				onSuccess(result.Error, result.Text);
			}
		}
	}
	
	public void _PostMessageWithLinkAndLinkToImage(string message, string link, string linkName, string linkToImage, string caption, Action<string, object> completionHandler, Action onAuthenicationFailed)
	{
		// Login failures reach this handler through LoginCallback and FirstNameCallback; feed
		// errors reach the copy stored in PostData.
		OnFailCommunication = onAuthenicationFailed;
		
		toCallOnLoginSuccess = null;
		postData = new PostData(message, link, linkName, linkToImage, caption, completionHandler, onAuthenicationFailed);
		
		if(!FB.IsLoggedIn)
		{
			toCallOnLoginSuccess = PostMessage;
			LogIn();
		}
		else
		{
			PostMessage();
		}
	}

	void PostMessage()
	{
		if(postData != null)
		{
			// Captured so the callback uses the handlers of the post that was sent, even if
			// postData is replaced before the dialog returns.
			var data = postData;
			
			// Fields of postData are passed by position; the remaining arguments are left empty or
			// null.
			FB.Feed(
				string.Empty,
				postData.link,
				postData.linkName,
				postData.caption,
				postData.message,
				postData.linkToImage,
				string.Empty,
				string.Empty,
				string.Empty,
				string.Empty,
				null,
				result => PostMessageCallback(result, data)
				);
		}
	}
	
	void PostMessageCallback(FBResult result, PostData data)
	{
		if(result.Error != null)
		{
			if(data.onAuthentificationFailed != null)
			{
				data.onAuthentificationFailed();
				data.onAuthentificationFailed = null;
			}
		}
		else
		{
			Debug.Log("FACEBOOK: Success Response: " + result.Text);
			
			if(data.completionHandler != null)
			{
				data.completionHandler(result.Error, result.Text);
				data.completionHandler = null;
			}
		}
		// Cleared after either outcome, so a later login completion that runs PostMessage finds
		// nothing to post.
		postData = null;
	}
	
	private class ImageData
	{
		public byte[] imageData;
		public string imageCaption;
		
		public ImageData(byte[] imageData, string imageCaption)
		{
			this.imageData = imageData;
			this.imageCaption = imageCaption;
		}
	}
	
	private class PostData
	{
		public string message;
		public string link;
		public string linkName;
		public string linkToImage;
		public string caption;
		public Action<string, object> completionHandler;
		public Action onAuthentificationFailed;
		
		public PostData(string message, string link, string linkName, string linkToImage, string caption, Action<string, object> completionHandler, Action onAuthentificationFailed)
		{
			this.message = message;
			this.link = link;
			this.linkName = linkName;
			this.linkToImage = linkToImage;
			this.caption = caption;
			this.completionHandler = completionHandler;
			this.onAuthentificationFailed = onAuthentificationFailed;
		}
	}
}

/// <summary>
/// Static entry points that forward to the singleton controller instance.
/// </summary>
public static class FacebookController
{
	public static void PostImage(byte[] imageData, string caption, Action<string, object> OnSuccess = null, Action OnFail = null)
	{
		SingletonMonoBehaviour<FacebookAuthorizerController>.Instance._UploadImageToFacebook(imageData, caption, OnSuccess, OnFail);
	}
	
	public static void PostMessageWithLinkAndLinkToImage(string message, string link, string linkName, string linkToImage, string caption, Action<string, object> completionHandler, Action onAuthenicationFailed)
	{
		SingletonMonoBehaviour<FacebookAuthorizerController>.Instance._PostMessageWithLinkAndLinkToImage(message, link, linkName, linkToImage, caption, completionHandler, onAuthenicationFailed);
	}
}
