// Stand-in for the SWF player (pumpkin.display, pumpkin.swf), written from the game's calls. A clip
// plays a placeholder timeline (a SwfAsset resource: frame count, frame labels, stop frames and child
// clips) a frame at a time; gotoAndPlay jumps to a label and plays on. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace pumpkin.swf {

	public class SwfAsset : ScriptableObject {
		[System.Serializable]
		public class Label {
			public string name;
			public int frame;
		}
		[System.Serializable]
		public class Clip {
			public string name;
			public int frames = 1;
			public List<Label> labels = new List<Label>();
			public List<int> stops = new List<int>();
			public List<string> children = new List<string>();
		}
		public List<Clip> clips = new List<Clip>();
	}

	public static class MovieClipPlayer {
		static readonly Dictionary<string, SwfAsset> loaded = new Dictionary<string, SwfAsset>();

		public static void preloadSWF(string path) {
			Load(path);
		}
		internal static SwfAsset Load(string path) {
			if (!loaded.TryGetValue(path, out SwfAsset asset) || asset == null) {
				asset = Resources.Load<SwfAsset>(path);
				loaded[path] = asset;
			}
			return asset;
		}
	}

	public class MovieClipBehaviour : MonoBehaviour {
		public string swf;
		public string symbolName;
		pumpkin.display.MovieClip m_clip;

		public pumpkin.display.MovieClip movieClip {
			get {
				if (m_clip == null) {
					m_clip = new pumpkin.display.MovieClip(MovieClipPlayer.Load(swf), symbolName);
				}
				return m_clip;
			}
		}

		void Update() {
			movieClip.Tick();
		}
	}
}

namespace pumpkin.display {

	public class MovieClip {
		readonly pumpkin.swf.SwfAsset.Clip clip;
		readonly Dictionary<string, MovieClip> children = new Dictionary<string, MovieClip>();
		int frame;
		bool playing;

		public bool mouseEnabled = true;
		public bool mouseChildrenEnabled = true;
		public string name;

		internal MovieClip(pumpkin.swf.SwfAsset asset, string symbolName) {
			name = symbolName;
			clip = asset.clips.Find(c => c.name == symbolName);
			foreach (string child in clip.children) {
				children[child] = new MovieClip(asset, child);
			}
			playing = !clip.stops.Contains(0);
		}

		// The label of the frame the clip stands on; empty on a frame without one.
		public string currentLabel {
			get {
				pumpkin.swf.SwfAsset.Label label = clip.labels.Find(l => l.frame == frame);
				return label == null ? string.Empty : label.name;
			}
		}

		public void gotoAndPlay(string label) {
			pumpkin.swf.SwfAsset.Label target = clip.labels.Find(l => l.name == label);
			if (target != null) {
				frame = target.frame;
				playing = !clip.stops.Contains(frame);
			}
		}

		public T getChildByName<T>(string childName) where T : MovieClip {
			return children.TryGetValue(childName, out MovieClip c) ? (T)c : null;
		}

		// One frame on: a clip stops on its stop frames and at its last frame.
		internal void Tick() {
			if (playing && frame + 1 < clip.frames) {
				frame++;
				if (clip.stops.Contains(frame)) {
					playing = false;
				}
			} else {
				playing = false;
			}
			foreach (MovieClip c in children.Values) {
				c.Tick();
			}
		}
	}
}
