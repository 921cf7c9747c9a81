/*
 * Base for scene behaviours: loads the Persistent scene additively on Awake if absent and offers a
 * lazily found GameManager, plus virtual lifecycle hooks subclasses override and chain to.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class SceneObject : MonoBehaviour
{
    //init GameManager reference
    GameManager _gameManager;
    protected GameManager gameManager
    {
        get
        {
            if (_gameManager != null)
            {
                return _gameManager;
            }

            // The search runs only while nothing is cached; without a GameManager each access
            // searches again and logs an error.
            _gameManager = FindObjectOfType(typeof(GameManager)) as GameManager;
            if (_gameManager != null)
            {
                return _gameManager;
            }
            Debug.LogError("ERRORE! GameManager non trovato");
            return null;
        }
    }

    protected virtual void Awake()
    {
        if (!SceneManager.GetSceneByName("Persistent").IsValid()) {
            SceneManager.LoadScene("Persistent", LoadSceneMode.Additive);
        }
    }

    protected virtual void Start()
    {

    }
    protected virtual void Update()
    {

    }
    protected virtual void FixedUpdate()
    {

    }
    protected virtual void LateUpdate()
    {

    }
}
