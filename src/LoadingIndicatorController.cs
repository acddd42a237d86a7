/*
 * Shows an animated loading indicator while at least one caller has started it. StartIndicator and
 * StopIndicator keep a shared counter. Each frame, Update shows Base only while the count is above
 * zero and picks the current texture frame from the elapsed time.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingIndicatorController : MonoBehaviour {
    public GameObject Base;
    public GameObject Image;
    public Texture2D[] Frames;
    public int FramesPerSecond;
    private Image _imageComponent;
    private Sprite[] _sprites;

    private int _started = 0;

    void Awake()
    {
        _imageComponent = Image == null ? null : Image.GetComponent<Image>();
    }

    void Update()
    {
        if (Base != null) {
            Base.SetActive(_started != 0);
        }

        if (_started != 0 && _imageComponent != null) {
            // Example: at 10 frames per second with 4 frames, Time.time 1.25 gives (int)12.5 = 12,
            // and 12 % 4 = frame 0.
            int index = (int)(Time.time * FramesPerSecond) % Frames.Length;

            // Each frame's Sprite is created once and kept.
            _sprites = _sprites ?? new Sprite[Frames.Length];
            _imageComponent.sprite = _sprites[index] ?? (_sprites[index] = Sprite.Create(Frames[index], new Rect(0, 0, Frames[index].width, Frames[index].height), new Vector2(0.5f, 0.5f)));
        }
    }

    public void StartIndicator()
    {
        Debug.Log("LoadingIndicator.StartIndicator(): START: " + _started);
        _started = _started + 1;
        Debug.Log("LoadingIndicator.StartIndicator(): END: " + _started);
    }

    public void StopIndicator()
    {
        Debug.Log("LoadingIndicator.StopIndicator(): START: " + _started);

        // The count never drops below zero, so an extra stop is ignored and cannot cancel a later
        // start.
        if( _started > 0 ) {
            _started = _started - 1;
        }
        
        Debug.Log("LoadingIndicator.StopIndicator(): END: " + _started);
    }
}
