/*
 * On start, logs the result of a prohibited-word lookup for a fixed word.
 */
using UnityEngine;

public class PUSH_TEST : MonoBehaviour {

    // Use this for initialization
    void Start()
    {
        MonoConsole.log(ProhibitedWords.find("ogrish"));
    }
    
    void _on_success_push(_NULL m)
    {
    }
    

}

class _NULL
{
}
