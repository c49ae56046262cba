/*
 * Component whose one public method, TestF, has an empty body.
 */
using UnityEngine;

public class TitleAniObjScript : MonoBehaviour {
  
  public void TestF () {
    
  }
}
