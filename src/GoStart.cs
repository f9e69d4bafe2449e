/*
 * Logs a message and then loads the scene named "game" when TestMethod is invoked.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GoStart : MonoBehaviour {

   public void TestMethod() {
        Debug.Log("动画结束---------------------");
        SceneManager.LoadScene("game");
    }
}
