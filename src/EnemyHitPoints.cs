using UnityEngine;

/*
* This class is responsible for why enemies slowly fade to a different color when you hit them. This
* should only be used in combination with enemies.
*/
public class EnemyHitPoints : HitPoints
{
	public bool _isInSpawner;
	public Color _targetColor = Globals.sRed;
	public float _targetToInitialColorRatio = 0.5f;

	private Color _initialColor;
	private Renderer _renderer;
	private Hookshotable _hookshotable;

	protected void Start()
	{
		// The tint is blended from the material colour read here, so any colour set on the model
		// before Start becomes the undamaged colour.
		_renderer = GetComponent<Enemy>()._model.renderer;
		_hookshotable = GetComponent<Hookshotable>();
		_initialColor = _renderer.material.color;
	}

	protected void Update()
	{
		if (_renderer == null) return;

		// While in a spawner or targeted by a hookshot the tint is left alone, so another effect
		// can own the material colour.
		if (!_isInSpawner && !(_hookshotable && _hookshotable.isCurrentlyTargeted))
		{
			float ratio = ((float)_health/_maxHealth);
			// At half health with a ratio of 0.5 this gives (1 - 0.5) * 0.5 = 0.25, so the colour
			// is three quarters initial and one quarter target.
			float changeColorRatio = (1 - ratio)*_targetToInitialColorRatio;

			_renderer.material.color = _initialColor*(1 - changeColorRatio) + _targetColor*changeColorRatio;
		}
	}
}
