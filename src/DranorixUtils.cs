using System;
using System.Collections;
using UnityEngine;
using DG.Tweening;

namespace DRANORIX
{
	/// <summary>
	/// Shared helpers: delayed calls, random numbers, object copies and placement, dialogs, formatting.
	/// </summary>
	public class Utils
	{
		/// <summary>
		/// Hidden host that runs the delayed calls; it outlives scene loads.
		/// </summary>
		class Runner : MonoBehaviour
		{
		}

		static Runner mRunner = null;

		/// <summary>
		/// Calls callback with delay after delay seconds (a number); any other delay is yielded as
		/// it is, so null waits one frame.
		/// </summary>
		public static void WaitFor(object delay, Action<object> callback)
		{
			if (mRunner == null)
			{
				GameObject go = new GameObject("UtilsRunner");
				go.hideFlags = HideFlags.HideInHierarchy;
				UnityEngine.Object.DontDestroyOnLoad(go);
				mRunner = go.AddComponent<Runner>();
			}
			mRunner.StartCoroutine(_WaitFor(delay, callback));
		}

		static IEnumerator _WaitFor(object delay, Action<object> callback)
		{
			if (delay is float || delay is int || delay is double)
			{
				yield return new WaitForSeconds(Convert.ToSingle(delay));
			}
			else
			{
				yield return delay;
			}
			callback(delay);
		}

		/// <summary>
		/// max is exclusive, as with UnityEngine.Random.Range.
		/// </summary>
		public static int RndRange(int min, int max)
		{
			return UnityEngine.Random.Range(min, max);
		}

		public static float RndRange(float min, float max)
		{
			return UnityEngine.Random.Range(min, max);
		}

		/// <summary>
		/// True percent times out of 100.
		/// </summary>
		public static bool Chance(int percent)
		{
			return RndRange(0, 100) < percent;
		}

		/// <summary>
		/// Copies src under the same parent, with its name, local placement and active state.
		/// </summary>
		public static GameObject DuplicateGOB(GameObject src)
		{
			GameObject go = UnityEngine.Object.Instantiate(src);
			go.transform.SetParent(src.transform.parent, false);
			go.name = src.name;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localScale = src.transform.localScale;
			go.transform.localEulerAngles = src.transform.localEulerAngles;
			go.SetActive(src.activeSelf);
			return go;
		}

		public static void SetLX(GameObject go, float x)
		{
			Vector3 p = go.transform.localPosition;
			p.x = x;
			go.transform.localPosition = p;
		}

		public static void SetLY(GameObject go, float y)
		{
			Vector3 p = go.transform.localPosition;
			p.y = y;
			go.transform.localPosition = p;
		}

		public static void SetLZ(GameObject go, float z)
		{
			Vector3 p = go.transform.localPosition;
			p.z = z;
			go.transform.localPosition = p;
		}

		/// <summary>
		/// Sets the world y.
		/// </summary>
		public static void SetY(GameObject go, float y)
		{
			Vector3 p = go.transform.position;
			p.y = y;
			go.transform.position = p;
		}

		/// <summary>
		/// First object of type T, or null; includeInactive also searches inactive objects.
		/// </summary>
		public static T FindClass<T>(bool includeInactive = false) where T : UnityEngine.Object
		{
			UnityEngine.Object[] found = includeInactive ? Resources.FindObjectsOfTypeAll(typeof(T)) : UnityEngine.Object.FindObjectsOfType(typeof(T));
			return (found != null && found.Length > 0) ? found[0] as T : null;
		}

		/// <summary>
		/// Builds a table from key, value, key, value...
		/// </summary>
		public static Hashtable Hash(params object[] args)
		{
			Hashtable table = new Hashtable();
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				table[args[i]] = args[i + 1];
			}
			return table;
		}

		/// <summary>
		/// Opens dlg and pops its child childName in from 90% scale; bPopSound also plays the pop-up sound.
		/// </summary>
		public static void ShowDlg(GameObject dlg, string childName = "Dlg", bool bPopSound = false)
		{
			dlg.SetActive(true);
			Transform child = dlg.transform.Find(childName);
			if (child != null)
			{
				child.localScale = Vector3.one * 0.9f;
				child.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutElastic);
			}
			if (bPopSound && SoundManager.inst != null)
			{
				SoundManager.inst.PlaySfx("GameOverPopup");
			}
		}

		/// <summary>
		/// Random offset within plus or minus x, y and z.
		/// </summary>
		public static Vector3 JitterVec(float x, float y, float z)
		{
			return new Vector3(RndRange(-x, x), RndRange(-y, y), RndRange(-z, z));
		}

		/// <summary>
		/// 1234567 gives "1,234,567".
		/// </summary>
		public static string FormatThousands(int value)
		{
			return value.ToString("#,0", System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// 0xRRGGBB to an opaque colour.
		/// </summary>
		public static Color GetColorFromHex(int hex)
		{
			return new Color(((hex >> 16) & 0xFF) / 255f, ((hex >> 8) & 0xFF) / 255f, (hex & 0xFF) / 255f, 1f);
		}

		/// <summary>
		/// Adds a sound effect under name to SoundManager's clips, unless one exists. The clip is
		/// silent: sfxr synthesis of sfxrParams is not rebuilt here.
		/// </summary>
		public static void GenerateSFX(string name, string sfxrParams)
		{
			if (SoundManager.inst == null || SoundManager.inst.DoesExist(name))
			{
				return;
			}
			SoundManager.inst.AddSFX(name, new AudioClip());
		}

		/// <summary>
		/// "m:ss"; with bHours, an hour or more reads "h:mm:ss". Negative times read as 0.
		/// </summary>
		public static string ConvertSecsToString(float secs, bool bHours = true)
		{
			int s = Mathf.Max(0, (int)secs);
			if (bHours && s >= 3600)
			{
				return string.Format("{0}:{1:00}:{2:00}", s / 3600, (s / 60) % 60, s % 60);
			}
			return string.Format("{0}:{1:00}", s / 60, s % 60);
		}

		/// <summary>
		/// Maps x from [x0,x1] onto [y0,y1], clamped to that range.
		/// </summary>
		public static float GraphLerp(float x0, float x1, float y0, float y1, float x)
		{
			if (x1 == x0)
			{
				return y0;
			}
			float t = (x - x0) / (x1 - x0);
			t = t < 0f ? 0f : (t > 1f ? 1f : t);
			return y0 + (y1 - y0) * t;
		}

		/// <summary>
		/// Returns s unchanged.
		/// </summary>
		public static string UninterfyString(string s)
		{
			return s;
		}

		/// <summary>
		/// The translated text for id.
		/// </summary>
		public static string XLAT(string id)
		{
			return Localization.Get(id);
		}
	}
}
