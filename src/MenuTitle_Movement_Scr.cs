/*
 * Makes an object bob up and down forever after an optional delay, using a DOTween tween on its
 * world y position.
 */
using System.Collections;
using System.Diagnostics;
using DG.Tweening;
using UnityEngine;

public class MenuTitle_Movement_Scr : MonoBehaviour
{
    [SerializeField]
    private float _moveDistance = 2f;
    [SerializeField]
    private float _moveDuration = 1f;
    [SerializeField]
    private float _moveDelay;

    IEnumerator Start()
    {
        if (_moveDelay > 0f) 
        {
            // The Stopwatch measures real time, so the delay is not affected by Time.timeScale.
            Stopwatch _sw = Stopwatch.StartNew();
            _sw.Start();
            while (_sw.Elapsed.TotalSeconds < _moveDelay)
            {
                yield return null;
            }
        }
        StartFloating();
        yield return null;
    }

    private void StartFloating()
    {
        // Yoyo with -1 loops repeats indefinitely. With the defaults it rises 2 units over 1
        // second, then returns over 1 second.
        transform.DOMoveY(transform.position.y + _moveDistance, _moveDuration)
            .SetEase(Ease.InOutSine)
            .SetLoops(-1, LoopType.Yoyo);
    }
}
