/*
 * Saves a configuration string to a MySQL table on a background thread and reports the result on
 * Unity's main thread. SaveCustomerData stores the id and data, resets the flags, then starts the
 * worker thread and a polling coroutine. The worker checks internet access, updates the newest row
 * and sets the flags. The coroutine reads those flags each frame, so they are the only link
 * between the two threads.
 */
using UnityEngine;
using System.Data;
using System;
using MySql.Data.MySqlClient;
using System.Threading;
using System.Net;
using System.Net.NetworkInformation;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;


public class BlockCustomer : MonoBehaviour
{
    static BlockCustomer _instance;
	
	
    // 스레드 함
    bool _b_isRunning;
	bool _b_isComplete;
	bool _b_isComplete_Modify;

    string m_s_connectionString;
	
	string _s_ConfData;
	
	string _s_Query;
	
	string _s_id;
    string _s_pass;

    string _s_errMsg;
	
	MySqlConnection m_Connection;
	
	/// <summary>
	/// On the first call this creates a named GameObject that survives scene loads and attaches
	/// this component to it; later calls return the same instance.
	/// </summary>
	public static BlockCustomer GetInstance()
	{
		if(_instance == null)
		{
            GameObject custObj = new GameObject();
            custObj.name = "BlockCustomerObj";
            DontDestroyOnLoad(custObj);
            _instance = custObj.AddComponent<BlockCustomer>();
		}
		
		return _instance;
	}
	
	void Awake()
	{
	}

    public void SaveCustomerData(string s_id, string s_confdata)
    {
		// A second save is refused while the worker runs, because both saves would share the same
		// id, data and flag fields.
		if(_b_isRunning == true)
		{
			MessageBox.GetInstance().ShowMessage("BlockCustomer>SaveCustomerData Exception : already running thread ! ");
			return;
		}
		
		ProgressLoading.GetInstance().ShowProgress("SaveCustomer Data !");
		
		ResetThreadState();
		this._s_id = s_id;
		this._s_ConfData = s_confdata;
		
		Thread t = new Thread(SaveCustomerFunc);
		
		t.Start();
		StopAllCoroutines();
		StartCoroutine(ChkCompleteThread());
	}
	
	private void SaveCustomerFunc()
	{
		try
		{
			WebClient webClient             = new WebClient();
			Stream    str                   = null;
			StreamReader    reader          = null;
			try
			{
				// Reading one character from a public web page works as a connectivity check; if
				// it fails, the save ends early with the modify flag false.
				str = webClient.OpenRead("http://www.google.com");
				reader = new StreamReader(str);
				reader.Read();
			}
			catch(Exception)
			{
				_s_errMsg = "Please check your Internet connection ";
				_b_isComplete_Modify = false;
				_b_isComplete = true;
				return;
			}
			finally
			{
				if (str != null) str.Close();
				if (reader != null) reader.Close();
				webClient.Dispose();
			}
			
			// An open connection is reused across saves; a new one is made only when none exists
			// or it is closed.
			if(m_Connection == null || m_Connection.State == System.Data.ConnectionState.Closed)
			{
				m_Connection = new MySqlConnection(m_s_connectionString);
            
				m_Connection.Open();
			}
			
			QuaviZoConfData confData = PlayerSettings.GetInstance().ConfData;
			
			string s_nextver = confData != null ? confData.s_version : string.Empty;
			
			// An empty version stays empty; otherwise it is turned into an integer, raised by one
			// and turned back into a version string.
			if(s_nextver.Equals(string.Empty) == false)
			{
				s_nextver = StringUtil.ConvertIntToVer(StringUtil.ConvertVerToInt(s_nextver, ".") + 1, ".");
			}
			
			// MySQL will not select from the table being updated, so max(wdate) is wrapped in a
			// derived table; only the rows holding the newest wdate are changed.
			_s_Query = "update quavizo_conf set s_version=@version, s_conf_data=@confData, ip=@ip where wdate=(select * from (select max(wdate) from quavizo_conf) as temp );";
			
			MySqlCommand cmd = new MySqlCommand(_s_Query, m_Connection);
			cmd.Parameters.AddWithValue("@version", s_nextver);
			cmd.Parameters.AddWithValue("@confData", _s_ConfData);
			cmd.Parameters.AddWithValue("@ip", _s_pass);
			
			// Success means at least one row changed; zero rows leaves the flag false.
			_b_isComplete_Modify = cmd.ExecuteNonQuery().Equals(0) == false;
			
			_b_isComplete = true;
		}
		catch(Exception ex)
		{
			_s_errMsg = ex.Message;
		}
		finally
		{
			// This runs on every path, including the early return, so the coroutine always
			// finishes and a new save can start.
			_b_isComplete = true;
		    _b_isRunning = false;
		}
	}
	
    IEnumerator ChkCompleteThread()
    {
        while (_b_isComplete == false)
        {
            yield return null;
        }

        if (_b_isComplete)
        {
            if (_b_isComplete_Modify)
            {
				UpdateModule.GetInstance().SaveConfDataFromGeneratePanel(this._s_id, this._s_ConfData);
            }
            else
            {
                MessageBox.GetInstance().ShowMessage("BlockCustomer>ChkCompleteThread Exception !!!!   s_errMsg :" + _s_errMsg + 
					" s_query :" + _s_Query, null, null, null, 0f, true);
            }
        }

		ProgressLoading.GetInstance().HideProgress();
    }
    void ResetThreadState()
    {
        _b_isRunning = true;
		_b_isComplete = false;
        _b_isComplete_Modify = false;
    }
}
