/*
 * Runs one HTTP download on a background thread and reports the result on Unity's main thread.
 * MakeDownloadThreadInfo creates a host GameObject, attaches optional form fields and calls
 * SetInit, which may show a progress overlay, then starts the ChkCompleteDownload coroutine and
 * the worker thread. The FormWebClient events write progress, data or errorMessage and set isDone;
 * the coroutine waits for isDone, derives isSuccess from an empty errorMessage, calls onComplete,
 * hides the overlay and destroys the object. DownloadCoroutineWebGL is a coroutine path that posts
 * the form with WWW instead.
 */
using UnityEngine;
using System.Collections;
using System.Net;
using System.Collections.Generic;
using System;
using System.Threading;

public class DownloadThreadInfo:MonoBehaviour {

	/// <summary>
	/// Written by the worker side and read by the polling coroutine each frame; set after data or
	/// errorMessage.
	/// </summary>
	public bool isDone=false;
	public bool isSuccess=false;
	private bool showProgress;

	public float progress=0f;
	public float bytesReceived=0f;
	public float totalBytes=0f;

	public string url;
	public string errorMessage;

	private string title;

	public byte[] data = null;
	Thread m_DownloadTue=null;
	public Dictionary<string, string> formFields = null;

	private Action<DownloadThreadInfo> onComplete;

	public void SetInit(string title,string url, Action<DownloadThreadInfo> onComplete,bool showProgress=true){
		this.title = title;
		this.url = url;
		this.progress = 0f;
		this.bytesReceived = 0f;
		this.errorMessage = string.Empty;
		this.onComplete = onComplete;
		this.showProgress = showProgress;

		if(showProgress) {
			ProgressLoading.GetInstance().ShowProgress(title,false);
		}
		
		this.StopAllCoroutines();
		// The poller starts before the thread, so an isDone set early is still seen on its next
		// check.
		this.StartCoroutine(ChkCompleteDownload());
		
		this.m_DownloadTue = new Thread(new ThreadStart(StartModuleDownload));
		this.m_DownloadTue.Start();
	}

	void OnDestroy() {
		// Blocks until the worker thread ends before the object goes away.
		if(null!=this.m_DownloadTue) { this.m_DownloadTue.Join(); }
	}

	public static DownloadThreadInfo MakeDownloadThreadInfo(string title,string url, Action<DownloadThreadInfo> onComplete,bool showProgress=true,Dictionary<string, string> formFields=null){
		var obj = new GameObject();
		// The object name uses at most the first 15 characters of title.
		obj.name = "DownloadThreadInfo_" + title.Substring(0,Mathf.Min(15,title.Length));

		var m_Comp = obj.AddComponent<DownloadThreadInfo>();
		m_Comp.formFields = formFields;
		m_Comp.SetInit(title,url,onComplete,showProgress);
		return m_Comp;
	}

	// スレッド
	private void StartModuleDownload() {
		
		try {
			
			using(var m_WebClient = new FormWebClient(formFields)) {
				m_WebClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(DownloadProgressChanged);
				m_WebClient.DownloadDataCompleted += new DownloadDataCompletedEventHandler(DownloadCompleted);
				var m_Uri = new System.Uri(this.url);
				m_WebClient.DownloadDataAsync(m_Uri);
			}
			
		}catch(Exception e) {

			this.errorMessage = e.Message;
			this.isDone = true;
		}
		
	}
	
	private void StartModuleDownloadAtWebGL() {
		this.StopCoroutine("DownloadCoroutineWebGL");
		this.StartCoroutine("DownloadCoroutineWebGL");
	}
	
	IEnumerator DownloadCoroutineWebGL() {
		var m_WWWFormData = new WWWForm();
		foreach(var KeyValue in this.formFields) {
			m_WWWFormData.AddField(KeyValue.Key, KeyValue.Value);
		}
		var m_WWWDownloader = new WWW(this.url,m_WWWFormData);
		yield return m_WWWDownloader;
		
		if(!string.IsNullOrEmpty(m_WWWDownloader.error)) {
			Debug.Log("DownloadThreadInfo>DownloadCoroutineWebGL error:"+m_WWWDownloader.error);
			this.errorMessage = m_WWWDownloader.error;
			this.isSuccess = false;
		}
		else {
			this.data = m_WWWDownloader.bytes;
			this.isSuccess = true;
		}

		this.isDone = true;
	}
	
	// 終了判定
	IEnumerator ChkCompleteDownload() {
		while(true) {
			if(this.isDone==false) {
				yield return new WaitForEndOfFrame();
				continue;
			}
			try {

				// Success means no error text was recorded; if the check throws it is logged and
				// finally still reports and cleans up.
				isSuccess = (errorMessage.Equals(string.Empty));

			}catch(System.Exception e) {
				Debug.Log("UpdateModule ChkCompleteDownload Exception :"+e.Message);
			}finally {

				this.onComplete(this);

				if(this.showProgress) {
					ProgressLoading.GetInstance().HideProgress();
				}
				
				Destroy(this.gameObject);
			}
			break;
		}
	}
	
	void DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e) {
		this.bytesReceived = e.BytesReceived;
		this.totalBytes = e.TotalBytesToReceive;
		// Fraction of bytes received, e.g. 512 of 2048 gives 0.25.
		this.progress = this.bytesReceived / this.totalBytes;
	}
	
	void DownloadCompleted(object sender,DownloadDataCompletedEventArgs e) {
		if(null!=e.Error) {
			this.errorMessage = e.Error.Message;
		}
		else if(null==e.Result || e.Result.Length < 10) {
			this.errorMessage = "Download packet length is zero ! ";
		}
		else {
			this.data = e.Result;
		}
		this.isDone=true;
	}
}
