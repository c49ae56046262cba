using GARRONIX;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;



public class GameObjectHelper {

    /// <summary>
    /// GetComponentsInChildren includes the root itself and only active descendants, so inactive
    /// children get no tween.
    /// </summary>
    public static void SetAlphaTween(GameObject _inputGo, Single _targetAlpha, Single _time) {
        Transform[] res = _inputGo.transform.GetComponentsInChildren<Transform>();

        foreach(Transform tr in  res) {
            TweenAlpha.Begin(tr.gameObject, _time, _targetAlpha);
        }
	}

    // _clone : 클론이펙트 체크
    //          Unity4.6 버전에서 클론 체크하면 실행이 되지 않는듯
    public static void RemoveChild(Transform _parentTr, Boolean _clone = true) {

        // Children are removed from the last index down, and each is cleared depth-first before it
        // is destroyed. Immediate destruction shrinks childCount, while Destroy defers removal to
        // the end of the frame.
        for (int i = _parentTr.childCount - 1; i >= 0; i--) {
            Transform tr = _parentTr.GetChild(i);
            GameObjectHelper.RemoveChild(tr, _clone);

            if (_clone == true) {
                UnityEngine.Object.DestroyImmediate(tr.gameObject);
            } else {
                UnityEngine.Object.Destroy(tr.gameObject);
            }
        }
        
    }

    // _transform : 상위 오브젝트 찾을 트랜스폼
    public static void DontDestroyHigherTransform(Transform _transform) {
        // DontDestroyOnLoad only applies to root objects, so the walk climbs to the top parent
        // first.
        Transform targetTr = _transform;
        while(targetTr.parent != null) {
            targetTr = targetTr.parent;
        }

        UnityEngine.Object.DontDestroyOnLoad(targetTr.gameObject);
    }

    /// <summary>
    /// dotween과 같이 쓰일때 iTween이 실행 도중에 삭제되면 문제가 생기는데
    /// ex)SZRoot객체 삭제시 
    /// 해당 함수를 써서 문제를 해결함
    /// </summary>
    /// <param name="_gameObject"></param>
    /// <param name="_childrenCheck"> bool : child 체크 여부 </param>
    public static void RemoveITweensInGameobject(GameObject _gameObject, Boolean _childrenCheck = false) {
        iTween[] res;

        // Without _childrenCheck, iTweens on descendants are left running. Destroy takes effect at
        // the end of the frame.
        if (!_childrenCheck) {
            res = _gameObject.GetComponents<iTween>();
        } else {
            res = _gameObject.GetComponentsInChildren<iTween>();
        }


        if (res.Length > 0) {
            foreach(iTween tw in res) {
                UnityEngine.Object.Destroy(tw);
            }
        }
       
    }

    /// <summary>
    /// 실패 사유 문구만 짤라서 가져올때 사용
    /// </summary>
    /// <param name="_errorPacket"></param>
    /// <returns></returns>
    public static String ReturnFailMessageFromPacket(String _errorPacket) {
        string[] str = _errorPacket.Split('|');
        if (str.Length == 0) {
            return "Fail message is null !";
        }

        // Field 0 is dropped. Whatever SliceAry keeps is concatenated with no separator, so the
        // '|' between kept pieces is lost.
        str = ArrayHelper.SliceAry<String>(str, 1, str.Length);

        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < str.Length; i++) {
            sb.Append(str[i]);
        }

        return sb.ToString();
    }

    // _seedMonoBehaviour, MonoBehaviour      : 이벤트 델리게이트 추가할 MonoBehaviour
    // _selfMonoBehaviour, MonoBehaviour      : 실행시킬 함수의 첫번째 parameter에 보낼 MonoBehaviour
    // _executeMethodName, String             : 실행시킬 함수 이름
    //                                          예) ExecMethod(Arr arrInfo) -> "ExcecMethod"만 적으면 됨
    // _in_inputEventDelegates, List          : 이벤트 델리게이트를 추가할 리스트
    public static void MakeEventDelegate(MonoBehaviour _seedMonoBehaviour,
                                         MonoBehaviour _selfMonoBehaviour,
                                         String _executeMethodName,
                                         List<EventDelegate> _in_inputEventDelegates) {
        // The named method must take at least one parameter, because parameters[0] is written
        // directly. That slot receives _selfMonoBehaviour.
        EventDelegate deleg = new EventDelegate(_seedMonoBehaviour, _executeMethodName);
        EventDelegate.Parameter newParam   = new EventDelegate.Parameter();
        newParam.obj          = _selfMonoBehaviour;
        newParam.expectedType = _selfMonoBehaviour.GetType();
        deleg.parameters[0]   = newParam;

        EventDelegate.Add(_in_inputEventDelegates, deleg);
    }

    /// <summary>
    /// 이벤트 딜리게이트 제거용
    /// </summary>
    /// <param name="_seedMonoBehaviour"></param>
    /// <param name="_selfMonoBehaviour"></param>
    /// <param name="_executeMethodName"></param>
    /// <param name="_in_inputEventDelegates"></param>
    public static void RemoveEventDelegate(MonoBehaviour _seedMonoBehaviour,
                                           UIWidgetContainer _selfMonoBehaviour,
                                           String _executeMethodName,
                                           List<EventDelegate> _in_inputEventDelegates) {

        // An equivalent delegate is rebuilt so that Remove can match an entry made by
        // MakeEventDelegate with the same arguments.
        EventDelegate deleg = new EventDelegate(_seedMonoBehaviour, _executeMethodName);
        EventDelegate.Parameter newParam = new EventDelegate.Parameter();
        newParam.obj = _selfMonoBehaviour;
        newParam.expectedType = _selfMonoBehaviour.GetType();
        deleg.parameters[0] = newParam;
        EventDelegate.Remove(_in_inputEventDelegates, deleg);
    }

    /// <summary>
    /// 해당 오브젝트랑 position을 world position을 보유하고 있는 pos만들기 
    /// 단, parent값을 보유하고 있어서 씨엔 구분 오브젝트가 필요할 경우 씀
    /// </summary>
    /// <param name="_objName"></param>
    /// <param name="_worldPosition"></param>
    /// <param name="_dispColor"></param>
    /// <param name="_parentPos"></param>
    /// <param name="_scale"></param>
    /// <returns></returns>
    public static Transform MakeBlockDispPos(String      _objName,        Vector3 _worldPosition,
                                              Color       _dispColor,
                                              Transform   _parentPos=null, Vector3 _scale = default(Vector3)) {

        // New markers start at 0.03 on every axis. A default (zero) _scale means "not given", so a
        // zero scale cannot be requested.
        GameObject newInstance = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/BlockDispDebugPos")) as GameObject;
        newInstance.transform.localScale = (Vector3.one * 0.03f);

        if(_parentPos != null) {
            newInstance.transform.parent = _parentPos;
        }

        newInstance.name = _objName;

        newInstance.transform.position = _worldPosition;

        // Renderer.material gives this instance its own material copy, so the prefab's shared
        // material keeps its color.
        newInstance.GetComponent<Renderer>().material.SetColor("_Color", _dispColor);

        if(_scale.Equals(default(Vector3)) == false) {
            if (_parentPos != null) {
                // _scale is meant in world terms. With a parent scaled 2 and no rotation, _scale
                // (1,1,1) becomes local (0.5,0.5,0.5).
                newInstance.transform.localScale = _parentPos.InverseTransformVector(_scale);
            } else {
                newInstance.transform.localScale = _scale;
            }
            
        }


        return newInstance.transform;
    }
    
}
