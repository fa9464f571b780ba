/*
 * Lists every loaded UnityEngine.Object grouped by runtime type name, with counts sorted highest
 * first, rebuilt and redrawn on every OnGUI call.
 */
using UnityEngine;
 
using System.Collections.Generic;
 
public class DetectLeaks : MonoBehaviour {
    void OnGUI() {
        Object[] objects = FindObjectsOfType(typeof( Object ));
        Dictionary<string, int> foundTypes = new Dictionary<string, int>();

        foreach (Object o in objects) {
            string typeName = o.GetType().ToString();
            if(foundTypes.ContainsKey(typeName)) {
                foundTypes[typeName]++;    
            }
            else {
                foundTypes[typeName] = 1;
            }
        }

        List<KeyValuePair<string, int>> pairs = new List<KeyValuePair<string, int>>(foundTypes);
        // Comparing the second pair's count to the first's sorts in descending order.
        pairs.Sort(delegate(KeyValuePair<string,int> firstPair,KeyValuePair<string,int> nextPair)
        { 
            return nextPair.Value.CompareTo(firstPair.Value); 
        });

        foreach (KeyValuePair<string, int> pair in pairs) {
            GUILayout.Label(pair.Key + ": " + pair.Value);
        }            
    }
}
