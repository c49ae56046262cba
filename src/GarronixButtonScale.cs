/*
 * Scales a button's transform, and optionally its BoxCollider, when hover or press callbacks
 * arrive. Awake records the starting scale and collider size, and Start installs the transition
 * function and switches effects on. OnPress, OnHover and OnHoverForce stop any running effect
 * before starting the ScaleEffect coroutine. ScaleEffect clears _ableEffect once its delay ends
 * and sets it again when it finishes, so OnPress and OnHover start nothing mid-animation, while
 * OnHoverForce restores the original scale and starts one anyway.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using GARRONIX;

public class GarronixButtonScale:MonoBehaviour
{
    bool _enable;
    bool _ableEffect = true;
    Vector3 _originScale;
    Vector3 _originSize;
    BoxCollider _bc;

    Func<float, float, float, float> _getTransition;

    public float HoverSizeMultiplier = 1;
    public float PressScale = 1;
    public float Duration = .4f;
    public bool HoverPulse = true;
    public bool PressPulse = true;
    public bool HoverEffect = true;
    public bool PressEffect = true;
    public float PulseAmount = .1f;

    private void Awake()
    {
        _originScale = transform.localScale;
        
        _bc = GetComponent<BoxCollider>();
        if(_bc != null)
        {
            _originSize = _bc.size;
        }
    }
    protected virtual void Start()
    {
        _getTransition = Easing.linear;
        EffectEnabled = true;
        _ableEffect = true;
    }

    void OnEnable()
    {
        // A ScaleEffect cut off by disabling leaves the flag false, which would otherwise block
        // later hovers and presses.
        _ableEffect = true;
    }

    protected virtual void OnPress(bool pressed)
    {
        if (!EffectEnabled || !pressed || !PressEffect)
            return;
     
        if(_ableEffect)
        {
            StopAllCoroutines();
            StartCoroutine(ScaleEffect(PressScale, PressPulse));
            
        }
    }

    public void OnHover(bool hover)
    {
        if (!EffectEnabled || !hover || !HoverEffect)
            return;
        
        if (_bc != null)
        {
            // The size is rebuilt from the stored original, so repeated hovers do not compound;
            // with PulseAmount .1, a further 0.1 is added on every axis.
            _bc.size = _originSize * HoverSizeMultiplier;

            if (HoverPulse)
            {
                _bc.size += Vector3.one * PulseAmount;
            }
        }
        
        if (hover && _ableEffect)
        {
            StopAllCoroutines();
            StartCoroutine(ScaleEffect(HoverSizeMultiplier * _originScale.x,HoverPulse));
        }

    }
    public void OnHoverForce(bool hover
        , float damp = 1
        , float delay = 0
        , float dlSin = -1, float fcSin = -1)
    {
        StopAllCoroutines();
        if (!_ableEffect)
        {
            Normalized();
            _ableEffect = true;
        }

        if (hover && gameObject.activeSelf)
        {
            StartCoroutine(ScaleEffect(PressScale, PressPulse, damp, delay, dlSin,  fcSin));
        }
    }

    protected IEnumerator ScaleEffect(float fs,bool ase,float damp = 1,float delay = 0,float dlSin = -1, float fcSin = -1)
    {

        if (fcSin == -1)
            fcSin = PulseAmount;
        
        yield return new WaitForSeconds(delay);
        _ableEffect = false;

        float initS = _originScale.x;
        float es = Time.time;
        if (dlSin == -1)
            dlSin = Duration;
        float fac = (initS * fcSin);
        float sin = 0;
        // With damp 1 the phase advances 720 degrees over the run; for Duration .4 that is about
        // 31.4 radians per second, two full swings.
        float radian = 720*Mathf.Deg2Rad * damp * (1 / dlSin);
        
        if(_getTransition == null)
        {
            _getTransition = Easing.linear;
        }

        float rate = 0;
        while ((rate = (Time.time - es)/dlSin) < 1) {
            transform.localScale = Vector3.one * _getTransition(initS, fs, rate);
            if (ase)
            {
                // When pulsing, this replaces the eased scale just set with the original scale
                // plus a sine wobble; its amplitude fac is recomputed from rate each frame, and
                // the end step still snaps to fs.
                transform.localScale = _originScale +  Vector3.one * fac * Mathf.Sin(sin);
                sin += radian * Time.deltaTime;
                fac = Easing.ReturenEquation(0, _originScale.x * fcSin,1,0, rate);
            }

            yield return null;
        }

        transform.localScale = Vector3.one * fs;
        _ableEffect = true;
    }

    public void Normalized()
    {
        transform.localScale = _originScale;
    }

    /// <summary>
    /// False until Start runs, so hover and press are ignored before then.
    /// </summary>
    public bool EffectEnabled { get { return _enable; } set { _enable = value; } }
}
