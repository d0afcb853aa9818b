/*
 * Reloads the scene at build index 0 once, about two seconds after updates begin; resetting delay
 * to -999 stops repeat loads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public class SceneReloader : MonoBehaviour
{
    float delay;
    void Start()
    {
        
    }
    
    void Update()
    {
        delay+=Time.deltaTime;
        if(delay>2f)
        {
            delay = -999f;            
            Debug.Log("Load Scene");
            SceneManager.LoadScene(0);
        }
    }
}
