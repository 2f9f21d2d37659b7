/*
 * Gives each manager lazy access to the others. Each property finds the first loaded object of its
 * type with FindObjectOfType on first use and caches it. While the cached field compares equal to
 * null, which under Unity's overloaded operator includes a destroyed object, the next access
 * searches the scene again.
 */
using UnityEngine;

public class ManagerBase : MonoBehaviour
{
    
    GameManager _gameManager;
    public GameManager gameManager
    {
        get
        {
            if (_gameManager == null)
            {
                // If no object of this type exists, the property returns null and repeats the
                // scene search on every access. The other properties below work the same way.
                _gameManager = GameObject.FindObjectOfType<GameManager>();
            }
            return _gameManager;
        }
    }

    PlayerManager _playerManager;
    public PlayerManager playerManager
    {
        get
        {
            if (_playerManager == null)
            {
                _playerManager = GameObject.FindObjectOfType<PlayerManager>();
            }
            return _playerManager;
        }
    }

    SoundManager _soundManager;
    public SoundManager soundManager
    {
        get
        {
            if (_soundManager == null)
            {
                _soundManager = GameObject.FindObjectOfType<SoundManager>();
            }
            return _soundManager;
        }
    }

    ScoreManager _scoreManager;
    public ScoreManager scoreManager
    {
        get
        {
            if (_scoreManager == null)
            {
                _scoreManager = GameObject.FindObjectOfType<ScoreManager>();
            }
            return _scoreManager;
        }
    }

    CameraManager _cameraManager;
    public CameraManager cameraManager
    {
        get
        {
            if (_cameraManager == null)
            {
                _cameraManager = GameObject.FindObjectOfType<CameraManager>();
            }
            return _cameraManager;
        }
    }

    TimerManager _timerManager;
    public TimerManager timerManager
    {
        get
        {
            if (_timerManager == null)
            {
                _timerManager = GameObject.FindObjectOfType<TimerManager>();
            }
            return _timerManager;
        }

    }
}
