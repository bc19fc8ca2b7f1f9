using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Mid2BMS
{
	/// <summary>
	/// Holds the parsed chart objects, tempo and per-name audio sources, and converts Korean text
	/// to jamo or Latin letters.
	/// </summary>
	public class BmsParserLoader : MonoBehaviour
	{	
		public bool bLoadedParser;

		List<BMSObject> m_listBmo = new List<BMSObject> ();
		Dictionary<string, AudioSource> dic_Audio = new Dictionary<string, AudioSource> ();

		BMSParser bmsParser;

		/// <summary>
		/// Compatibility jamo (U+3131–U+3163). The order must match ChoSungEng, because lookups
		/// share one index.
		/// </summary>
		static int[] ChoSung = 
			{
				12593, // ㄱ (g)
				12594, // ㄲ (gg)
				12596, // ㄴ (n)
				12599, // ㄷ (d)
				12600, // ㄸ (dd)
				12601, // ㄹ (l)
				12609, // ㅁ (m)
				12610, // ㅂ (b)
				12611, // ㅃ (bb)
				12613, // ㅅ (s)
				12614, // ㅆ (ss)
				12615, // ㅇ (o)
				12616, // ㅈ (j)
				12617, // ㅉ (jj)
				12618, // ㅊ (c)
				12619, // ㅋ (k)
				12620, // ㅌ (t)
				12621, // ㅍ (p)
				12622  // ㅎ (h)
			};

		static int[] ChoSungAscii =
			{
				4352, // ㄱ (g)
				4353, // ㄲ (gg)
				4354, // ㄴ (n)
				4355, // ㄷ (d)
				4356, // ㄸ (dd)
				4357, // ㄹ (l)
				4358, // ㅁ (m)
				4359, // ㅂ (b)
				4360, // ㅃ (bb)
				4361, // ㅅ (s)
				4362, // ㅆ (ss)
				4363, // ㅇ (o)
				4364, // ㅈ (j)
				4365, // ㅉ (jj)
				4366, // ㅊ (c)
				4367, // ㅋ (k)
				4368, // ㅌ (t)
				4369, // ㅍ (p)
				4370  // ㅎ (h)
			};

		static string[] ChoSungEng =
			{
				"g",
				"gg",
				"n",
				"d",
				"dd",
				"l",
				"m",
				"b",
				"bb",
				"s",
				"ss",
				"o",
				"j",
				"jj",
				"c",
				"k",
				"t",
				"p",
				"h"
			};

		static int[] JwungSung = 
			{
				12623, // ㅏ (a)
				12624, // ㅐ (ae)
				12625, // ㅑ (ya)
				12626, // ㅒ (yae)
				12627, // ㅓ (eo)
				12628, // ㅔ (e)
				12629, // ㅕ (yeo)
				12630, // ㅖ (ye)
				12631, // ㅗ (o)
				12632, // ㅘ (wa)
				12633, // ㅙ (wae)
				12634, // ㅚ (oe)
				12635, // ㅛ (yo)
				12636, // ㅜ (u)
				12637, // ㅝ (wo)
				12638, // ㅞ (we)
				12639, // ㅟ (wi)
				12640, // ㅠ (yu)
				12641, // ㅡ (eu)
				12642, // ㅢ (ui)
				12643  // ㅣ (i)
			};

		static int[] JwungSungAscii =
			{
				4449, // ㅏ (a)
				4450, // ㅐ (ae)
				4451, // ㅑ (ya)
				4452, // ㅒ (yae)
				4453, // ㅓ (eo)
				4454, // ㅔ (e)
				4455, // ㅕ (yeo)
				4456, // ㅖ (ye)
				4457, // ㅗ (o)
				4458, // ㅘ (wa)
				4459, // ㅙ (wae)
				4460, // ㅚ (oe)
				4461, // ㅛ (yo)
				4462, // ㅜ (u)
				4463, // ㅝ (wo)
				4464, // ㅞ (we)
				4465, // ㅟ (wi)
				4466, // ㅠ (yu)
				4467, // ㅡ (eu)
				4468, // ㅢ (ui)
				4469  // ㅣ (i)
			};

		static string[] JwungSungEng =
			{
				"a",
				"ae",
				"ya",
				"yae",
				"eo",
				"e",
				"yeo",
				"ye",
				"o",
				"wa",
				"wae",
				"oe",
				"yo",
				"u",
				"wo",
				"we",
				"wi",
				"yu",
				"eu",
				"ui",
				"i"
			};

		/// <summary>
		/// Entry 0 stands for "no final consonant", so index n lines up with the syllable formula's
		/// final index and with JongSungEng[n].
		/// </summary>
		static int[] JongSung =
			{
				0, 
				12593, // ㄱ (k)
				12594, // ㄲ (k)
				12595, // ㄳ (k)
				12596, // ㄴ (n)
				12597, // ㄵ (n)
				12598, // ㄶ (n)
				12599, // ㄷ (t)
				12601, // ㄹ (l)
				12602, // ㄺ (l)
				12603, // ㄻ (l)
				12604, // ㄼ (l)
				12605, // ㄽ (l)
				12606, // ㄾ (l)
				12607, // ㄿ (l)
				12608, // ㅀ (l)
				12609, // ㅁ (m)
				12610, // ㅂ (b)
				12612, // ㅄ (b)
				12613, // ㅅ (t)
				12614, // ㅆ (t)
				12615, // ㅇ (o)
				12616, // ㅈ (t)
				12618, // ㅊ (t)
				12619, // ㅋ (k)
				12620, // ㅌ (t)
				12621, // ㅍ (b)
				12622  // ㅎ (h)
			};

		/// <summary>
		/// This table has no leading "none" entry, so its index is one lower than the matching
		/// JongSungEng entry.
		/// </summary>
		static int[] JongSungAscii =
			{
				4520, // ㄱ (k)
				4521, // ㄲ (k)
				4522, // ㄳ (k)
				4523, // ㄴ (n)
				4524, // ㄵ (n)
				4525, // ㄶ (n)
				4526, // ㄷ (t)
				4527, // ㄹ (l)
				4528, // ㄺ (l)
				4529, // ㄻ (l)
				4530, // ㄼ (l)
				4531, // ㄽ (l)
				4532, // ㄾ (l)
				4533, // ㄿ (l)
				4534, // ㅀ (l)
				4535, // ㅁ (m)
				4536, // ㅂ (b)
				4537, // ㅄ (b)
				4538, // ㅅ (t)
				4539, // ㅆ (t)
				4540, // ㅇ (o)
				4541, // ㅈ (t)
				4542, // ㅊ (t)
				4543, // ㅋ (k)
				4544, // ㅌ (t)
				4545, // ㅍ (b)
				4546  // ㅎ (h)
			};

		static string[] JongSungEng =
			{
				string.Empty,
				"k",
				"k",
				"k",
				"n",
				"n",
				"n",
				"t",
				"l",
				"l",
				"l",
				"l",
				"l",
				"l",
				"l",
				"l",
				"m",
				"b",
				"b",
				"t",
				"t",
				"o",
				"t",
				"t",
				"k",
				"t",
				"b",
				"h"
			};

		double sumTime;
		double fBpmCheckTime;
		Frac bpm;

		// bar(measure) 길이를 시간을 나타낸다.
		double barTime;

		// Use this for initialization
		void Start ()
		{
		}

		public void LoadFile (string fileName, System.Action delFunc)
		{
			bmsParser = this.gameObject.GetComponent<BMSParser> ();
			if (bmsParser == null) { 
				bmsParser = this.gameObject.AddComponent<BMSParser> (); 
			}
			bmsParser.BMSLoadFile (fileName, delegate() {
			});

			// The list is read as soon as the call returns, so it holds only what BMSLoadFile has
			// filled in by then.
			m_listBmo = bmsParser.Getm_listBmo ();

			// The BPM is truncated to a whole number before use.
			bpm = new Frac (60, (long)bmsParser.BPM);

			// A bar is four beats. At 120 BPM, 60/120 gives 0.5 s per beat and 2.0 s per bar.
			barTime = 4.0f * (double)bpm;

			// delFunc must not be null.
			delFunc ();
		}

		public BMSParser GetBMSParser ()
		{
			if (bmsParser == null) {
				return null;
			}
			return bmsParser;
		}

		/// <summary>
		/// Returns null rather than an empty list, so callers must null-check.
		/// </summary>
		public List<BMSObject> Getm_listBmo ()
		{
			if (m_listBmo.Count > 0) {
				return m_listBmo;
			}
			return null;
		}

		public Dictionary<string, AudioSource> GetDictionaryAudio ()
		{
			if (dic_Audio.Count > 0) {
				return dic_Audio;
			}
			return null;
		}

		public Frac GetFracBPM ()
		{
			if (bpm != null) {
				return bpm;
			}
			return null;
		}

		// Update is called once per frame
		void Update ()
		{
		}

		/// <summary>
		/// hangul to jaso.
		/// </summary>
		/// <returns>한글 자소분리 결과</returns>
		/// <param name="s">S.</param>
		public static string hangulToJaso (string s)
		{
			int uniValue, cho, jong;

			string result = string.Empty;

			for (int loopCount = 0; loopCount < s.Length; ++loopCount) {
				char ch = s [loopCount];

				// Only precomposed syllables are split. For 0xAC01, the offset 1 gives cho 0, jung
				// 0 and jong 1, so the result is ㄱㅏㄱ.
				if (ch >= 0xAC00 && ch <= 0xD7A3) {
					uniValue = (int)(ch - 0xAC00);
					cho = uniValue / (21 * 28);
					uniValue %= (21 * 28);

					int jung = uniValue / 28;
					uniValue %= 28;

					result = result + (char)(ChoSung [cho]) + (char)(JwungSung [jung]);

					// A final index of 0 means the syllable has no final consonant.
					if (uniValue != 0)
						result += (char)(JongSung [uniValue]);
				} else {
					result += ch;
				}
			}

			return result;
		}

		/// <summary>
		/// Converts to english for single char.
		/// </summary>
		/// <returns>영문 변환 결과</returns>
		/// <param name="s">S.</param>
		public static string convertToEnglishforSingleChar (string s)
		{
			string result = string.Empty;
			string strTemp = null;

			char ch;

			for (int inx = 0; inx < s.Length; inx++) {
				ch = s [inx];

				// The initial table is searched first, so a letter that is also a final, like ㄱ,
				// becomes "g" and not "k". Letters found only among finals, like ㄳ, reach the
				// third lookup.
				if (ch >= 0x3131 && ch <= 0x3163) {
					strTemp = findChoSung (ch);
					if (strTemp != null) {
						result += strTemp;
						continue;
					}

					strTemp = findJwungSung (ch);
					if (strTemp != null) {
						result += strTemp;
						continue;
					}

					strTemp = findJongSung (ch);
					if (strTemp != null) {
						result += strTemp;
						continue;
					}

					// Letters in this range that appear in no table are kept unchanged.
					result += ch;
				} else {
					result += ch;
				}
			}
			return result;
		}

		public static string convertToEngSingleCharAscii (string s)
		{
			string result = string.Empty;
			string strTemp = null;

			char ch;

			for (int inx = 0; inx < s.Length; inx++) {
				ch = s [inx];

				// Conjoining jamo. Initials, medials and finals occupy separate sub-ranges, so
				// each character matches at most one table.
				if (ch >= 0x1100 && ch <= 0x11C2) {
					strTemp = findChoSungAscii (ch);
					if (strTemp != null) {
						result += strTemp;
						continue;
					}

					strTemp = findJwungSungAscii (ch);
					if (strTemp != null) {
						result += strTemp;
						continue;
					}

					strTemp = findJongSungAscii (ch);
					if (strTemp != null) {
						result += strTemp;
						continue;
					}

					result += ch;
				} else {
					result += ch;
				}
			}
			return result;
		}

		// 초성을 찾는다.
		private static string findChoSung (char c)
		{
			string result = null;

			for (int loopCount = 0; loopCount < ChoSung.Length; ++loopCount) {
				if (ChoSung [loopCount] == c) {
					result = ChoSungEng [loopCount];
					break;
				}
			}

			return result;
		}

		// 초성을 찾는다.
		private static string findChoSungAscii (char c)
		{
			string result = null;

			for (int loopCount = 0; loopCount < ChoSungAscii.Length; ++loopCount) {
				if (ChoSungAscii [loopCount] == c) {
					result = ChoSungEng [loopCount];
					break;
				}
			}

			return result;
		}

		// 중성을 찾는다.
		private static string findJwungSung (char c)
		{
			string result = null;

			for (int loopCount = 0; loopCount < JwungSung.Length; ++loopCount) {
				if (JwungSung [loopCount] == c) {
					result = JwungSungEng [loopCount];
					break;
				}
			}

			return result;
		}

		// 중성을 찾는다.
		private static string findJwungSungAscii (char c)
		{
			string result = null;

			for (int loopCount = 0; loopCount < JwungSungAscii.Length; ++loopCount) {
				if (JwungSungAscii [loopCount] == c) {
					result = JwungSungEng [loopCount];
					break;
				}
			}

			return result;
		}

		// 종성을 찾는다.
		private static string findJongSung (char c)
		{
			string result = null;

			for (int loopCount = 0; loopCount < JongSung.Length; ++loopCount) {
				if (JongSung [loopCount] == c) {
					result = JongSungEng [loopCount];
					break;
				}
			}

			return result;
		}

		// 종성을 찾는다.
		private static string findJongSungAscii (char c)
		{
			string result = null;

			for (int loopCount = 0; loopCount < JongSungAscii.Length; ++loopCount) {
				if (JongSungAscii [loopCount] == c) {
					// +1 skips the "none" entry at the start of JongSungEng.
					result = JongSungEng [loopCount + 1];
					break;
				}
			}

			return result;
		}

		// 오디오 이름에 해당하는 오브젝트 재생시간 리턴
		float GetAudioPlayTime (string audioName)
		{
			// Returns -1 when no sources are stored or the name is missing, because the lookup
			// exception is swallowed.
			if (dic_Audio.Count > 0) {
				AudioSource source = null;
				try {
					source = dic_Audio [audioName];
				} catch {
				}
				if (source != null) {
					return source.time;
				}
			}
			return -1;
		}

	}
}
