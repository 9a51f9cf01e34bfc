/*
 * Holds one scene's scripted data as a Unity asset. It stores an ordered list of dialogue frames,
 * frame ranges for backgrounds, music and memory flags, an ending, and animator controllers per
 * character. The range lookups take a zero-based frame index and test it against one-based
 * inclusive start and end values, returning the first entry that matches. GetPreloadData walks
 * each list once to gather the ids and controllers to load before playback.
 */
using UnityEngine;
using Game.Avg;
using System.Collections.Generic;

namespace Game.Avg
{
	public class AvgPlayData : ScriptableObject {
		public List<DialogueFrame> dialogueFrames = new List<DialogueFrame>();
		public List<ExternalData> backgrounds = new List<ExternalData>();
		public List<ExternalData> music = new List<ExternalData>();
		public List<ExternalData> memory = new List<ExternalData>();
		public Ending ending = new Ending();
		public List<CharAniCtrller> charAniCtrller = new List<CharAniCtrller>();
	
		public int FrameCount {
			get { return dialogueFrames.Count; }
		}
		public int BgCount {
			get { return backgrounds.Count; }
		}
		public int MusicCount {
			get { return music.Count; }
		}
		public int MemoryCount {
			get { return memory.Count; }
		}
		/// <summary>
		/// Returns the stored options list only when the ending type is Options. Otherwise it
		/// returns a new empty list, so this property never yields null.
		/// </summary>
		public List<Option> EndingOptions {
			get {
				if (ending.type == EndingType.Options) {
					return ending.options;
				}
				return new List<Option>();
			}
		}
		/// <summary>
		/// Only TriggerEvent endings use this, and only the first option's eventID. A result of 0
		/// means no event, which also covers an empty options list.
		/// </summary>
		public int EndingEventTrigger {
			get { 
				if (ending.type == EndingType.TriggerEvent && ending.options.Count > 0) {
					return ending.options[0].eventID;
				}
				return 0;
			}
		}
	
		public PreloadData GetPreloadData() {
			PreloadData preloadData = new PreloadData();
	
			preloadData.backgrounds = new int[backgrounds.Count];
			for (int i = 0; i < backgrounds.Count; ++i) {
				preloadData.backgrounds[i] = backgrounds[i].id;
			}
	
			preloadData.music = new int[music.Count];
			for (int i = 0; i < music.Count; ++i) {
				preloadData.music[i] = music[i].id;
			}
	
			// Each character entry is a pair of charID and clothesID. A frame adds one only when
			// its position is not none and its charID is nonzero. Duplicates are kept, so a
			// character appearing in three frames yields three pairs.
			List<int[]> chars = new List<int[]>();
			List<int> voices = new List<int>();
			List<int> sounds = new List<int>();
			List<int> items = new List<int>();
			for (int i = 0; i < dialogueFrames.Count; ++i) {
				if (dialogueFrames[i].charPos  != AvgCharPos.none
				&& dialogueFrames[i].character.charID != 0) {
					chars.Add(new int[] {
						dialogueFrames[i].character.charID,
						dialogueFrames[i].charClothes.clothesID
					});
				}
				if (dialogueFrames[i].voice.id != 0) {
					voices.Add(dialogueFrames[i].voice.id);
				}
				if (dialogueFrames[i].sound.id != 0) {
					sounds.Add(dialogueFrames[i].sound.id);
				}
				// Items are collected only when the id is greater than 0, while voices and sounds
				// are collected whenever the id is nonzero.
				if (dialogueFrames[i].itemID > 0) {
					items.Add(dialogueFrames[i].itemID);
				}
			}
			preloadData.chars = chars;
			preloadData.voices = voices.ToArray();
			preloadData.sounds = sounds.ToArray();
			preloadData.items = items.ToArray();
	
			Dictionary<int, RuntimeAnimatorController> charAniCtrller = new Dictionary<int, RuntimeAnimatorController>();
			Dictionary<int, string[]> charAniClips = new Dictionary<int, string[]>();
	
			// The first controller listed for a charID wins and later entries with the same id are
			// skipped, so both dictionaries always share the same keys.
			for (int i = 0; i < this.charAniCtrller.Count; ++i)
			{
				int charId = this.charAniCtrller[i].charID;
				if (!charAniCtrller.ContainsKey(charId))
				{
					charAniCtrller.Add(charId, this.charAniCtrller[i].aniCtrller);
					charAniClips.Add(charId, this.charAniCtrller[i].aniClips);
				}
			}
	
			preloadData.charAniCtrller = charAniCtrller;
			preloadData.charAniClips = charAniClips;
	
			return preloadData;
		}
	
		/// <summary>
		/// Index 0 is frame 1. With a background whose start is 1 and end is 5, indices 0 through 4
		/// return its id. When ranges overlap, the earlier entry wins, and 0 means no range covers
		/// the frame.
		/// </summary>
		public int GetBackground(int frameIdx) {
			int frame = frameIdx + 1;
			for (int i = 0; i < backgrounds.Count; ++i) {
				if (backgrounds[i].start <= frame && frame <= backgrounds[i].end) {
					return backgrounds[i].id;
				}
			}
			return 0;
		}
	
		public int GetMusic(int frameIdx) {
			int frame = frameIdx + 1;
			for (int i = 0; i < music.Count; ++i) {
				if (music[i].start <= frame && frame <= music[i].end) {
					return music[i].id;
				}
			}
			return 0;
		}
	
		/// <summary>
		/// Uses the same one-based inclusive test as GetBackground and reports only whether any
		/// range covers the frame.
		/// </summary>
		public bool GetMemory(int frameIdx) {
			int frame = frameIdx + 1;
			for (int i = 0; i < memory.Count; ++i) {
				if (memory[i].start <= frame && frame <= memory[i].end) {
					return true;
				}
			}
			return false;
		}
	
		/// <summary>
		/// Only the upper bound is checked. An index at or past the end of the list returns null.
		/// </summary>
		public DialogueFrame GetDialogueFrame(int frameIdx) {
			if (dialogueFrames.Count > frameIdx) {
				return dialogueFrames[frameIdx];
			}
			return null;
		}
	}
}
