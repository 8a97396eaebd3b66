// Stand-in for FMOD's low-level API (namespace FMOD): vectors, the system, channel groups
// and DSPs as handles; an FFT DSP hands back the spectrum of silence (no sound is mixed).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace FMOD
{
	/// <summary>Where an event sounds from.</summary>
	public struct ATTRIBUTES_3D
	{
		public VECTOR position;
		public VECTOR velocity;
		public VECTOR forward;
		public VECTOR up;
	}

	/// <summary>
	/// Only four of FMOD's result codes exist here. The real enum has many more, so code that names
	/// any other code does not compile against this stub.
	/// </summary>
	public enum RESULT { OK = 0, ERR_INVALID_HANDLE = 30, ERR_INVALID_PARAM = 31, ERR_EVENT_NOTFOUND = 74 }

	public struct VECTOR
	{
		public float x, y, z;
		public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
	}

	public enum DSP_TYPE { UNKNOWN, MIXER, OSCILLATOR, LOWPASS, ITLOWPASS, HIGHPASS, ECHO, FADER, FLANGE, DISTORTION, NORMALIZE, LIMITER, PARAMEQ, PITCHSHIFT, CHORUS, VSTPLUGIN, WINAMPPLUGIN, ITECHO, COMPRESSOR, SFXREVERB, LOWPASS_SIMPLE, DELAY, TREMOLO, LADSPAPLUGIN, SEND, RETURN, HIGHPASS_SIMPLE, PAN, THREE_EQ, FFT }
	public enum DSP_FFT { WINDOWSIZE, WINDOWTYPE, SPECTRUMDATA, DOMINANT_FREQUENCY }
	public enum DSP_FFT_WINDOW { RECT, TRIANGLE, HAMMING, HANNING, BLACKMAN, BLACKMANHARRIS }
	public enum CHANNELCONTROL_DSP_INDEX { HEAD = -1, FADER = -2, TAIL = -3 }

	/// <summary>What an FFT DSP writes for SPECTRUMDATA: per channel, length magnitudes.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct DSP_PARAMETER_FFT
	{
		public int length;
		public int numchannels;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] internal IntPtr[] spectrum_internal;

		public float[][] spectrum
		{
			get
			{
				var result = new float[numchannels][];
				for (int i = 0; i < numchannels; i++)
				{
					result[i] = new float[length];
					Marshal.Copy(spectrum_internal[i], result[i], 0, length);
				}
				return result;
			}
		}
	}

	public struct DSP
	{
		public IntPtr handle;
		internal DSP(IntPtr h) { handle = h; }
		public bool hasHandle() { return handle != IntPtr.Zero; }
		public void clearHandle() { handle = IntPtr.Zero; }

		public RESULT setParameterInt(int index, int value)
		{
			if (!LowLevel.Dsps.TryGetValue(handle, out LowLevel.DspState s)) return RESULT.ERR_INVALID_HANDLE;
			s.Ints[index] = value;
			return RESULT.OK;
		}

		public RESULT getParameterInt(int index, out int value)
		{
			value = 0;
			if (!LowLevel.Dsps.TryGetValue(handle, out LowLevel.DspState s)) return RESULT.ERR_INVALID_HANDLE;
			s.Ints.TryGetValue(index, out value);
			return RESULT.OK;
		}

		/// <summary>For an FFT's SPECTRUMDATA: a DSP_PARAMETER_FFT in native memory, all magnitudes zero.</summary>
		public RESULT getParameterData(int index, out IntPtr data, out uint length)
		{
			data = IntPtr.Zero; length = 0;
			if (!LowLevel.Dsps.TryGetValue(handle, out LowLevel.DspState s)) return RESULT.ERR_INVALID_HANDLE;
			if (s.Type != DSP_TYPE.FFT || index != (int)DSP_FFT.SPECTRUMDATA) return RESULT.ERR_INVALID_PARAM;
			data = s.Spectrum();
			length = (uint)Marshal.SizeOf<DSP_PARAMETER_FFT>();
			return RESULT.OK;
		}
	}

	public struct ChannelGroup
	{
		public IntPtr handle;
		internal ChannelGroup(IntPtr h) { handle = h; }
		public bool hasHandle() { return handle != IntPtr.Zero; }
		public void clearHandle() { handle = IntPtr.Zero; }

		public RESULT addDSP(CHANNELCONTROL_DSP_INDEX index, DSP dsp)
		{
			if (handle == IntPtr.Zero || !LowLevel.Dsps.ContainsKey(dsp.handle)) return RESULT.ERR_INVALID_HANDLE;
			if (!LowLevel.GroupDsps.TryGetValue(handle, out List<IntPtr> list)) LowLevel.GroupDsps[handle] = list = new List<IntPtr>();
			// Any index other than HEAD appends, so FADER lands at the tail here. FMOD instead
			// inserts at the fader's position in the chain.
			if (index == CHANNELCONTROL_DSP_INDEX.HEAD) list.Insert(0, dsp.handle); else list.Add(dsp.handle);
			return RESULT.OK;
		}

		public RESULT getNumDSPs(out int numdsps)
		{
			// A group with no added DSPs reports zero here. In FMOD each channel group already
			// holds its fader DSP, so the count starts at one.
			numdsps = LowLevel.GroupDsps.TryGetValue(handle, out List<IntPtr> list) ? list.Count : 0;
			return handle == IntPtr.Zero ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
		}
	}

	/// <summary>The low-level system; the one the Studio system runs on.</summary>
	public struct System
	{
		public IntPtr handle;
		internal System(IntPtr h) { handle = h; }
		public bool hasHandle() { return handle != IntPtr.Zero; }

		public RESULT createDSPByType(DSP_TYPE type, out DSP dsp)
		{
			IntPtr h = LowLevel.NewHandle();
			LowLevel.Dsps[h] = new LowLevel.DspState { Type = type };
			dsp = new DSP(h);
			return RESULT.OK;
		}

		public RESULT getMasterChannelGroup(out ChannelGroup channelgroup)
		{
			channelgroup = new ChannelGroup(LowLevel.MasterGroup);
			return RESULT.OK;
		}
	}

	// Native-side state of the low-level objects. Like FMOD's own system it outlives scenes and resets.
	internal static class LowLevel
	{
		static long s_Next = 0x1000;
		internal static IntPtr NewHandle() { return new IntPtr(++s_Next); }
		internal static readonly IntPtr SystemHandle = NewHandle();
		internal static readonly IntPtr MasterGroup = NewHandle();
		internal static readonly Dictionary<IntPtr, DspState> Dsps = new Dictionary<IntPtr, DspState>();
		internal static readonly Dictionary<IntPtr, List<IntPtr>> GroupDsps = new Dictionary<IntPtr, List<IntPtr>>();

		internal sealed class DspState
		{
			internal DSP_TYPE Type;
			internal readonly Dictionary<int, int> Ints = new Dictionary<int, int> { { (int)DSP_FFT.WINDOWSIZE, 2048 }, { (int)DSP_FFT.WINDOWTYPE, (int)DSP_FFT_WINDOW.HAMMING } };
			IntPtr m_Block, m_Floats;
			int m_Length;

			// The master mix is stereo; silence gives zero in every bin. The block is kept for the DSP's lifetime.
			internal IntPtr Spectrum()
			{
				const int channels = 2;
				int length = Math.Max(1, Ints[(int)DSP_FFT.WINDOWSIZE] / 2);
				if (m_Block != IntPtr.Zero && length == m_Length) return m_Block;
				if (m_Block != IntPtr.Zero) { Marshal.FreeHGlobal(m_Block); Marshal.FreeHGlobal(m_Floats); }
				m_Length = length;
				m_Floats = Marshal.AllocHGlobal(channels * length * sizeof(float));
				Marshal.Copy(new float[channels * length], 0, m_Floats, channels * length);
				var fft = new DSP_PARAMETER_FFT { length = length, numchannels = channels, spectrum_internal = new IntPtr[32] };
				for (int i = 0; i < channels; i++) fft.spectrum_internal[i] = m_Floats + i * length * sizeof(float);
				m_Block = Marshal.AllocHGlobal(Marshal.SizeOf<DSP_PARAMETER_FFT>());
				Marshal.StructureToPtr(fft, m_Block, false);
				return m_Block;
			}
		}
	}
}
