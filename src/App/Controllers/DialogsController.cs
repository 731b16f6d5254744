/*
 * Plays dialog lines from static data as sequences, one sequence at a time. Each line is voiced
 * from its audio clip or shown for a set time. PlayFromToDialogs turns a start and end line into a
 * range of list positions and steps through it. _isInterrupted, set by TryToInterrupt or by a
 * newer sequence, ends the current line and the rest of the sequence. Nothing plays when the
 * model's dialogs setting is off.
 */
namespace App.Controllers
{
	using Data;
	using System.Collections;
	using System.Collections.Generic;
	using Unity.Components.Logs;
	using Unity.Components.SoundsManager;
	using UnityEngine;
	using Unity.Components.SoundsManager.Tools;

	public class DialogsController : ActiveComponent
	{
		bool _isInterrupted = false;
		
		bool _showDialogs = false;
		
		bool _isPlaying = false;
		
		/// <summary>
		/// Lookup by Id; when Ids repeat, the first dialog keeps the entry.
		/// </summary>
		Dictionary<string, Dialog> _dialogsTable = new Dictionary<string, Dialog>();
		
		List<Dialog> _dialogs;
		
		public bool IsPlaying
		{
			get { return _isPlaying; }
		}
		
		protected override void OnInit()
		{
			_dialogs = _staticData.Dialogs;
			if (_dialogs != null)
			{
				foreach (Dialog dialog in _dialogs)
				{
					if (_dialogsTable.ContainsKey(dialog.Id) == false)
					{
						_dialogsTable.Add(dialog.Id, dialog);
					}
				}
			}
			
			_model.DialogsIsOnChanged.AddListener(OnSettingsChanged);
			
			OnSettingsChanged();
			
			Log.Debug("dialogs inited");
		}
		
		/// <summary>
		/// Sets the flag only while a sequence is playing, so a call while idle leaves nothing
		/// pending.
		/// </summary>
		public void TryToInterrupt()
		{
			if (_isPlaying == true)
			{
				_isInterrupted = true;
			}
		}
		
		public IEnumerator PlayDialog(Dialog dialog)
		{
			return PlayFromToDialogs(dialog, null, DialogSequenceType.PlayFull);
		}
		
		public IEnumerator PlayFromToDialogs(string from, string to)
		{
			return PlayFromToDialogs(from, to, DialogSequenceType.PlayFull);
		}
		
		public IEnumerator PlayFromToDialogs(string from, string to, DialogSequenceType type)
		{
			Dialog start;
			_dialogsTable.TryGetValue(from, out start);

			Dialog end;
			_dialogsTable.TryGetValue(to, out end);

			Log.Debug("playing dialogs '{0}' -> '{1}'", from, to);

			return PlayFromToDialogs(start, end, type);
		}
		
		public IEnumerator PlayFromToDialogs(Dialog from, Dialog to, DialogSequenceType type)
		{
			if (_showDialogs == false)
			{
				Log.Debug("skipping dialogs");
				yield break;
			}
			
			// A newer request interrupts the running sequence and waits until it has cleared
			// _isPlaying.
			if (_isPlaying)
			{
				Log.Debug("dialog controller is busy, waiting for interrupting");
				_isInterrupted = true;
				do
				{
					yield return new WaitForEndOfFrame();
				}
				while (_isPlaying == true);
				Log.Debug("dialog controller interrupted");
			}

			_isInterrupted = false;
			_isPlaying = true;

			// Builds a range of list positions: from at 3 and to at 7 plays positions 3 to 7. A
			// missing or earlier to gives -1 or a lower index, and Max turns it into from_id, so
			// one line plays. The end is then clamped to the last dialog.
			int from_id = _dialogs.IndexOf(from);
			int to_id = _dialogs.IndexOf(to);
			to_id = Mathf.Max(from_id, to_id);
			to_id = Mathf.Min(to_id, _dialogs.Count - 1);
			
			if (from_id < 0)
			{
				Log.Warning("unable to find start dialog");
				_isPlaying = false;
				yield break;
			}

			if (type == DialogSequenceType.PlayRandomOne)
			{
				// Integer Range excludes its upper bound, hence to_id + 1; for 3..7 it picks one
				// of positions 3 to 7 and plays only that line.
				from_id = UnityEngine.Random.Range(from_id, to_id + 1);
				to_id = from_id;
			}
			
			for (int i = from_id; i <= to_id; i++)
			{
				Dialog currentDialog = _dialogs[i];

				_viewModel.CurrentDialog = currentDialog;

				IAudioSourceController clip = null;
				if (currentDialog.NoSound == false)
				{
					clip = Sound.PlayVoice(DialogVoicePath(currentDialog));
				}
				
				if (clip == null)
				{
					// A line with no clip and zero duration stays up until something interrupts
					// it.
					if (currentDialog.Duration == 0.0f)
					{
						yield return StartCoroutine(WaitForInterruption());
					}
					else
					{
						yield return StartCoroutine(Wait(currentDialog.Duration));
					}
					
					if (_isInterrupted == true)
					{
						break;
					}
				}
				else
				{
					// Polls each frame until the voice stops and holds while sound is paused. An
					// interrupt fades the clip over 0.8 s, then waits 0.4 s before leaving.
					do
					{
						yield return new WaitForEndOfFrame();
						
						if (_isInterrupted == true)
						{
							clip.FadeOut(0.8f);
							yield return new WaitForSeconds(0.4f);
							Log.Debug("dialog {0} was interrupted", currentDialog.Id);
							break;
						}
					} while (clip.Player.isPlaying == true || Sound.IsPaused);
					
					if (_isInterrupted == true)
					{
						break;
					}
					
					// Gap between voiced lines, which an interrupt also cuts short.
					yield return StartCoroutine(Wait(_staticData.Settings.DialogSoundsBreakLength));
					
					if (_isInterrupted == true)
					{
						break;
					}
				}
			}
			
			Log.Debug("dialogs sequence ended");

			// Reached both when the sequence finishes and when it is interrupted.
			_viewModel.CurrentDialog = null;
			_isPlaying = false;
		}
		
		/// <summary>
		/// Adds up frame deltas. The do-while always waits at least one frame, even for zero, and
		/// returns early on an interrupt.
		/// </summary>
		IEnumerator Wait(float time)
		{
			float t = 0;
			do
			{
				yield return new WaitForEndOfFrame();
				t += Time.deltaTime;
				
				if (_isInterrupted == true)
				{
					yield break;
				}
			}
			while (time > t);
		}

		IEnumerator WaitForInterruption()
		{
			do
			{
				yield return new WaitForEndOfFrame();
			} while (_isInterrupted == false);
		}

		string DialogVoicePath(Dialog dialog)
		{
			if (dialog == null)
			{
				return string.Empty;
			}

			return "Dialogs/" + dialog.Id;
		}
		
		void OnSettingsChanged()
		{
			// _showDialogs is read only when a sequence starts, so switching it off does not stop
			// a sequence already playing.
			_showDialogs = _model.DialogsIsOn;
		}
	}
}
