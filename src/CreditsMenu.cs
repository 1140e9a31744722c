/*
 * Shows credits as a sequence of text slides in one instantiated text object. Each slide fades in,
 * holds and fades out on Time.realtimeSinceStartup, which Time.timeScale does not affect. The
 * class plugs into the Menu state machine: IntroUpdate goes straight to idle and starts the clock,
 * and MainUpdate fades the current slide. After the last slide, NextSlide switches to OUTRO and
 * instantiates the back menu, and OutroUpdate then destroys this menu, its background and the
 * slide.
 */
using System.Collections.Generic;
using UnityEngine;
public class CreditsMenu : Menu
{
    public List<string>  _slideText;
    public GameObject    _textPrefab;
    public float         _slideDuration=4;
    public float         _fadeTime = 1;

    private GameObject   _slide;
    private int          _currentSlideIndex;

    public void Start()
    {
        base.Start();
        _slide = Instantiate( _textPrefab ) as GameObject;

        _slide.guiText.text   = ListToString(0);
        _slide.guiText.anchor = TextAnchor.UpperCenter;

        // The slide starts fully transparent, so the first fade-in begins from invisible.
        _slide.guiText.material.color = new Color(_slide.guiText.material.color.r,
                                                  _slide.guiText.material.color.g,  
                                                  _slide.guiText.material.color.b, 0);
    
        _slide.transform.position    = new Vector3( 0.5f, 0.9f, 10 );
    }
    protected override void IntroUpdate()
    {
        base.IntroUpdate();

        _menuState = MenuState.IDLE;
        // Starting the clock here lets MainUpdate fade in slide 0 from the moment the menu goes
        // idle.
        _eventTime = Time.realtimeSinceStartup;
    }
    public override void Cleanup()
    {
        Destroy(this.gameObject);
        Destroy(_backgroundPrefab.gameObject);
        Destroy( _slide );
    }
    protected override void OutroUpdate()
    {
        Cleanup();
    }
    protected override void MainUpdate()
    {
        // Alpha climbs from 0 to 1 over _fadeTime. With a 1 s fade, alpha is 0.25 at 0.25 s after
        // _eventTime.
        if( Time.realtimeSinceStartup < _eventTime+_fadeTime ) //fade in
        {
            float alpha = ( Time.realtimeSinceStartup - _eventTime ) / _fadeTime;
            _slide.guiText.material.color = new Color( _slide.guiText.material.color.r,
                                                       _slide.guiText.material.color.g,
                                                       _slide.guiText.material.color.b, alpha );
        }
        else if( Time.realtimeSinceStartup > _eventTime+_slideDuration-_fadeTime ) //fade out
        {
            // Alpha falls from 1 at (duration − fade) to 0 at the slide's end. With duration 4 and
            // fade 1, the slide is fully visible from 1 s to 3 s.
            float alpha = ( _eventTime + _slideDuration - Time.realtimeSinceStartup ) / _fadeTime;

            _slide.guiText.material.color = new Color( _slide.guiText.material.color.r,
                                                       _slide.guiText.material.color.g,
                                                       _slide.guiText.material.color.b, alpha );
            // Alpha goes negative only after the slide's full duration has passed, and that is
            // what advances the sequence.
            if( alpha < 0 )
            {
                NextSlide();
            }
        }
    }
    //moves to the next element
    private void NextSlide()
    {
        _currentSlideIndex++;
        // Past the last slide, the menu moves to OUTRO and the back menu becomes the current one.
        if( _currentSlideIndex >= _slideText.Count )
        {
            _menuState   = MenuState.OUTRO;
            Globals._currentMenu = Instantiate( _backMenu ) as GameObject;
        }
        else
        {
            _slide.guiText.text = ListToString( _currentSlideIndex );
            // Resetting the clock restarts the fade-in for the new slide.
            _eventTime = Time.realtimeSinceStartup;
        }
    }
    private string ListToString( int index )
    {
       // Start reads index 0, so _slideText needs at least one entry or the indexer throws.
       return _slideText[index];
    }

}
