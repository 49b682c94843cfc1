/*
 * Builds EMF and WMF metafiles in temporary files from arrays of integer words, where each array
 * is one record whose first element is its type or function. Emf and Wmf each append an end
 * record, compute the header's size, record and object counts from the records given, and pass a
 * writing callback to Write. Write creates a uniquely named file and returns its path; nothing
 * here deletes it.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Sylavel.EmfToXaml.Tests
{
	/// <summary>Writes small EMF and WMF files for the tests, record by record.</summary>
	public static class Metafiles
	{
		public const int EmrSetWindowExtEx = 9, EmrSetWindowOrgEx = 10, EmrSetViewportExtEx = 11, EmrSetViewportOrgEx = 12, EmrEof = 14,
			EmrSetMapMode = 17, EmrSetBkMode = 18, EmrSetTextColor = 24, EmrSetBkColor = 25, EmrSelectObject = 37, EmrCreatePen = 38, EmrCreateBrushIndirect = 39,
			EmrDeleteObject = 40, EmrEllipse = 42, EmrSelectPalette = 48, EmrCreatePalette = 49, EmrGdiComment = 70, EmrExtSelectClipRgn = 75,
			EmrPolygon16 = 86, EmrPolyPolygon16 = 91, EmrSetPixelV = 15;

		/// <summary>Two 16-bit values in one 32-bit word, as POINTS and WMF words are stored.</summary>
		public static int Pt(int x, int y)
		{
			// Masking x keeps a negative x out of the high half: Pt(3, -1) gives 0xFFFF0003.
			return (y << 16) | (x & 0xFFFF);
		}

		public static int Rgb(int r, int g, int b)
		{
			// Red sits in the low byte and blue in bits 16 to 23, so Rgb(0, 0, 255) is 0xFF0000;
			// nothing is masked, so each component must fit in 0 to 255.
			return r | g << 8 | b << 16;
		}

		/// <summary>An EMF of the given records ({type, data words...}), header and EOF added.</summary>
		public static string Emf(params int[][] records)
		{
			var body = new List<int[]>(records);
			body.Add(new[] { EmrEof, 0, 16, 20 });
			// 108 is the header's byte size, which is also its second word; handles becomes one
			// more than the highest index a create record uses, and never less than 1.
			int size = 108, handles = 1;
			foreach (int[] r in body)
			{
				// Each record takes its words plus the size word, at 4 bytes each: {EmrSetMapMode,
				// 8} takes 2 * 4 + 4 = 12 bytes.
				size += r.Length * 4 + 4;
				if (r[0] == EmrCreatePen || r[0] == EmrCreateBrushIndirect || r[0] == EmrCreatePalette)
					handles = Math.Max(handles, r[1] + 1);
			}
			// 27 words, 108 bytes; the record count adds one for the header itself.
			var header = new[] { 1, 108, 0, 0, 100, 100, 0, 0, 2646, 2646, 0x464D4520, 0x10000, size, body.Count + 1,
				handles, 0, 0, 0, 1024, 768, 270, 203, 0, 0, 0, 270000, 203000 };
			return Write(".emf", w =>
			{
				foreach (int v in header) w.Write(v);
				foreach (int[] r in body)
				{
					w.Write(r[0]);
					w.Write(r.Length * 4 + 4);
					for (int i = 1; i < r.Length; i++) w.Write(r[i]);
				}
			});
		}

		/// <summary>A WMF of the given records ({function, words...}), EOF added; placeable adds the 22-byte header.</summary>
		public static string Wmf(bool placeable, params int[][] records)
		{
			var body = new List<int[]>(records);
			body.Add(new[] { 0 });
			// Nine header words, then each record adds its words plus two for its 32-bit size.
			int words = 9, objects = 0;
			foreach (int[] r in body)
			{
				words += r.Length + 2;
				if ((r[0] & 0xFF) == 0xFA || (r[0] & 0xFF) == 0xFC || r[0] == 0xF7) objects++;
			}
			return Write(".wmf", w =>
			{
				if (placeable)
				{
					ushort[] ph = { 0xCDD7, 0x9AC6, 0, 0, 0, 100, 100, 96, 0, 0 };
					ushort sum = 0;
					// The checksum is the XOR of the ten words before it, and 11 words make the 22
					// bytes.
					foreach (ushort v in ph) { w.Write(v); sum ^= v; }
					w.Write(sum);
				}
				foreach (int v in new[] { 1, 9, 0x300 }) w.Write((short)v);
				w.Write(words);
				w.Write((short)objects);
				w.Write(16);
				w.Write((short)0);
				foreach (int[] r in body)
				{
					w.Write(r.Length + 2);
					foreach (int v in r) w.Write((short)v);
				}
			});
		}

		private static string Write(string extension, Action<BinaryWriter> write)
		{
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
			using (var w = new BinaryWriter(File.Create(path)))
				write(w);
			return path;
		}
	}
}
