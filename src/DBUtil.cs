/*
 * Runs one SQL statement at a time on a worker thread and reports the result through a callback on
 * Unity's main thread. RequestQuery stores the statement and callback, starts ExecSql on a new
 * thread and starts the ChkCompleteThread coroutine. That coroutine checks each frame until the
 * worker sets its completion flag. The three bool fields are the only hand-off between the
 * threads, and a new request is refused while one is still running.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;


public class DBUtil : MonoBehaviour {
    private static DBUtil instance;

    /// <summary>
    /// True from the start of an accepted request until the coroutine has delivered the callback;
    /// RequestQuery rejects new work while it is set.
    /// </summary>
    private bool b_chkThreadFinish = false;
    private bool b_success   = false;
    /// <summary>
    /// Set by the worker thread and read each frame by the coroutine; once true, b_success and
    /// errMsg hold their final values.
    /// </summary>
    private bool b_completeChkThread  = false;

    public static String sqlString = "Server=127.0.0.1;Database=game;Uid=game;Pwd=game";
    private String sql;
    private String errMsg;

    // newcall start
    private Action<Boolean, String> newcallback;


    MySqlConnection newConn;
    // newcall end


    static DBUtil() {
    }

    public static DBUtil GetInstace() {
        if(instance == null) {
            GameObject newInstance = new GameObject();
            newInstance.name       = "dbUtilObj";
            instance               = newInstance.AddComponent<DBUtil>();

            DontDestroyOnLoad(newInstance);
        }
        return instance;
    }

    void Awake() {
    }

    public void RequestQuery(String _sql, String _coroutineName, Action<Boolean, String> _callback) {
        

        // A call made while a query is running is answered at once with false, and its statement
        // is dropped, not queued.
        if (b_chkThreadFinish) {
            if (_callback != null) _callback.Invoke(false, "always running thread ! ");

            return;
        } else {
            ResetThreadState();
            b_chkThreadFinish = true;


            sql               = _sql;  // 요청 사항
            newcallback       = _callback;

            System.Threading.Thread t = new System.Threading.Thread(ExecSql);  // 쓰레드 실행
            t.Start();

            StopAllCoroutines();
            StartCoroutine(ChkCompleteThread(_coroutineName));
        }
    }






    // NEWCALL START
    void ExecSql() {
        try {
            ChkDBConnect();
            // 인터넷 연결
            if (ChkInternetConnect(out errMsg)) {

                MySqlCommand coriCmd = new MySqlCommand(sql, newConn);
                // ExecuteNonQuery returns the affected row count, so an UPDATE that matches 0 rows
                // counts as failure, with errMsg left empty by the connectivity check.
                b_success = !(coriCmd.ExecuteNonQuery()).Equals(0);

            } else {
                b_success = false;
            }
        } catch (System.Exception e) {
            errMsg    = e.Message;
            b_success = false;
        } finally {
            // Set in finally so the coroutine also finishes when opening the connection or running
            // the command throws.
            b_completeChkThread = true;
        }


    }


    IEnumerator ChkCompleteThread(String _coroutineName) {
        while (true) {
            // 지정 쓰레드가 끝나면 break!
            if (b_completeChkThread) {
                if (b_success) {
                    if (newcallback != null) {
                        newcallback(true, String.Empty);
                    }
                } else {
                    Debug.Log("DBUtil>ChkCompleteThread b_success is fail errMsg :" + errMsg);
                    if (newcallback != null) {
                        newcallback(false, errMsg);
                    }
                }

                // The busy flag is cleared only after the callback returns, so a callback that
                // calls RequestQuery again at once is refused.
                b_chkThreadFinish = false;
                break;
            }

            yield return null;
        }
    }
    // NEWCALL END


    public void PushDBLog(String _logData, String _thisName) {
        if(PlayerSettings.GetInstance().ConfData == null || 
           PlayerSettings.GetInstance().ConfData._b_saveUserLog == false) {
            return;
        }


        string query = String.Format("insert into debuglog (name , log , ip ) values ('{0}','{1}','{2}')",_thisName, _logData, GlobalConfig.GetInstance().PlayerIpAddress);


    }

    // _errorMsg : 실패 사유
    bool ChkInternetConnect(out String _errorMsg) {
        bool i_success    = false;
        _errorMsg         = String.Empty;

        FormWebClient webClient = new FormWebClient(null);
        System.IO.Stream stream = null;
        System.IO.StreamReader sr = null;
        try {
            stream = webClient.OpenRead(GlobalConfig.ServerBaseUrl);

            sr = new System.IO.StreamReader(stream);

            // Reading one character shows the URL answered; any exception from opening or reading
            // returns false with its message in _errorMsg.
            sr.Read();
            i_success = true;
        } catch(System.Exception e) {
            _errorMsg = e.Message;
            i_success = false;
        } finally {
            if(stream != null) stream.Close();
            if(sr != null) sr.Close();

            webClient.Dispose();
        }
        return i_success;
    }

    void ChkDBConnect() {
        if (newConn == null ||
            newConn.State == System.Data.ConnectionState.Closed) {

            newConn = new MySqlConnection(sqlString);
            newConn.Open();
        }
    }




    void ResetThreadState() {
        b_chkThreadFinish = true;
        b_completeChkThread   = false;
        b_success = false;
    }
}
