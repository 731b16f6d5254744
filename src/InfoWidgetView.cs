/*
 * A typewriter intro followed by two counters. Start first raises SecondValue by a random amount.
 * It then types Text and then the formatted line one character every CharLength seconds, clears
 * Text, shows the image playing "search" and sets _active. Update then counts both values up to
 * their targets over about CountersFillingTime seconds. Once both are reached, it plays "idle" and
 * stops.
 */
using System.Collections;
using Unity.Components.Logs;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class InfoWidgetView : MonoBehaviour
{
	public int        FirstValue = 50;
	public long       SecondValue = 86000000000L;
	public float      CharLength = 0.1f;
	public float      CountersFillingTime = 3f;
		
	public Text       Text;
	public Text       FormattedText;
	public Image      Image;
	
	//
	// Private properties
	//
	
	private string    _pattern;
	private long      _sv;
	private float     _fv;
	private bool      _active;
	
	//
	// Lifecycle
	//
	
	private IEnumerator       Start()
	{
		// Adds up to 1% of the value. Example: 86000000000 / 100 = 860000000, times a Random.value
		// in [0, 1].
		SecondValue += (long)(Random.value * (SecondValue / 100L));

		Image.enabled = false;
		var        text = Text.text;
		_pattern = FormattedText.text;
		// Built while both counters are still zero, so the typed line shows zeros; the pattern is
		// kept for Update.
		var        formattedText = string.Format(_pattern, _fv, _sv);
		FormattedText.text = string.Empty;
		Text.text = string.Empty;
		foreach (var c in text)
		{
			Text.text += c;
			yield return new WaitForSeconds(CharLength);
		}
		foreach (var c in formattedText)
		{
			FormattedText.text += c;
			yield return new WaitForSeconds(CharLength);
		}
		
		Text.text = string.Empty;
		Image.enabled = true;
		Image.GetComponent<Animator>().Play("search");
		
		_active = true;
	}
	
	private void       Update()
	{
		if (_active)
		{
			// The step per frame is target ÷ CountersFillingTime × deltaTime, so the fill takes
			// about CountersFillingTime seconds. Example: 86000000000 over 3 s at 0.02 s per frame
			// gives 573333333 per frame.
			_sv = UnityUtils.MoveTowards(_sv, SecondValue, (long)System.Math.Round(Time.deltaTime * SecondValue / CountersFillingTime));
			_fv = Mathf.MoveTowards(_fv, FirstValue, Time.deltaTime * FirstValue / CountersFillingTime);
			FormattedText.text = string.Format(_pattern, Mathf.RoundToInt(_fv), _sv);
			// The float counter is compared after rounding, the same way it is displayed.
			if (_sv == SecondValue && Mathf.RoundToInt(_fv) == FirstValue)
			{
				_active = false;
				Image.GetComponent<Animator>().Play("idle");
			}
		}
	}
}
