/*
 * Logs request success, request failure and content failure callbacks by name, each with the
 * hashCode entry from its Hashtable argument, and does nothing else with them.
 */
using UnityEngine;
using System.Collections;

public class PlayhavenEventListener : MonoBehaviour {
    
    void requestDidSucceedEvent(Hashtable param){
        Debug.Log("requestDidSucceedEvent: " + param["hashCode"]);
    }
    
    void requestDidFailEvent(Hashtable param){
        Debug.Log("requestDidFailEvent: " + param["hashCode"]);
    }
    
    void contentDidFailEvent(Hashtable param){
        Debug.Log("contentDidFailEvent: " + param["hashCode"]);
    }

}
