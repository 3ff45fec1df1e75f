/*
 * Base for menu screens whose listed transforms pop in and out by scale tweens. Awake shrinks them
 * to zero, OnEnable grows them back, and Disable shrinks them and then deactivates the GameObject
 * after the optional callback.
 */
using DG.Tweening;
using UnityEngine;

public abstract class MenuController : MonoBehaviour
{
    [SerializeField] protected Transform[] _buttonsAndLabels;

    protected virtual void Awake()
    {
        foreach (var item in _buttonsAndLabels)
        {
            item.localScale = Vector3.zero;
        }
    }

    protected virtual void OnEnable()
    {
        //Make buttons and labels appear
        PopInUI();
    }

    /// <summary>
    /// With a delay the first item is appended after the interval and the rest are joined to it, so
    /// all grow together; delay 0.5 grows every item from 0.5 s to 0.7 s.
    /// </summary>
    protected Sequence PopInUI(float delay = 0)
    {
        Sequence seq = DOTween.Sequence();

        bool wait = false;

        if (delay > 0f)
        {
            seq.AppendInterval(delay);
            wait = true;
        }

        foreach (Transform item in _buttonsAndLabels)
        {
            if (wait)
            {
                seq.Append(item.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack));
                wait = false;

                continue;
            }

            seq.Join(item.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack));
        }

        return seq;
    }

    protected Sequence PopOutUI(float delay = 0)
    {
        Sequence seq = DOTween.Sequence();

        bool wait = false;

        if (delay > 0f)
        {
            seq.AppendInterval(delay);
            wait = true;
        }

        foreach (Transform item in _buttonsAndLabels)
        {
            if (wait)
            {
                seq.Append(item.DOScale(Vector3.zero, 0.2f));
                wait = false;

                continue;
            }

            seq.Join(item.DOScale(Vector3.zero, 0.2f));
        }

        return seq;
    }

    public void Disable(System.Action callback = null)
    {
        Sequence seq = PopOutUI();
        seq.OnComplete(() =>
        {
            if (callback != null) callback();
            gameObject.SetActive(false);
        });
    }
}
