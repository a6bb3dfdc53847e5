/*
 * Counts down from _maxTime and shows the remaining seconds in _timerText. The lose panel appears
 * when the time runs out or when Player.isDeath is true.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class LoosePanel : MonoBehaviour
{
    [SerializeField] private float _maxTime;
    [SerializeField] private GameObject _loosePanel;
    [SerializeField] private TextMeshProUGUI _timerText;

    private float _timer;

    void Start() 
    {
        _loosePanel.SetActive(false); 
        _timer = _maxTime;
        _timerText.text = _timer.ToString();
    }

    void Update()
    {
        _timer -= Time.deltaTime;
        // Rounds to one decimal place, so 12.345 shows as 12.3.
        _timerText.text = string.Format("Осталось: {0} сек", System.Math.Round(_timer, 1));

        if(_timer <= 0f)
        {
            _loosePanel.SetActive(true);
            // With timeScale at 0, deltaTime is 0, so the timer freezes and the panel stays shown.
            Time.timeScale = 0f;
        }

        EnableLoosePanel();
    }

    private void EnableLoosePanel()
    {
        // This path shows the panel without changing timeScale.
        if(Player.isDeath == true)
        {
            _loosePanel.SetActive(true);
        }
    }
}
