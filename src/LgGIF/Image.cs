using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using StbImageSharp;

namespace LgGIF {

	/// <summary>
	/// An animated GIF decoded into one texture per frame and each frame's delay in seconds.
	/// </summary>
	public class Image {

		public int _width;
		public int _height;
		public List<Texture2D> _frames = new List<Texture2D> ();
		public List<float> _delays = new List<float> ();

		/// <summary>
		/// Returns false when the data is not a GIF the decoder can read or holds no frame.
		/// </summary>
		public bool Load(byte[] data) {
			_frames.Clear ();
			_delays.Clear ();

			try {
				using (MemoryStream stream = new MemoryStream (data)) {
					foreach (AnimatedFrameResult f in ImageResult.AnimatedGifFramesFromStream (stream)) {
						_width = f.Width;
						_height = f.Height;
						_frames.Add (new Texture2D (f.Width, f.Height));
						_delays.Add (f.DelayInMs / 1000f);
					}
				}
			} catch (Exception) {
				return false;
			}

			return _frames.Count > 0;
		}
	}
}
