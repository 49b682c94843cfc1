/*
 * Checks that a WMF, with or without the placeable header, is read as the same record types as the
 * EMF made from the first ten records of LibraryTests.Drawing. It also checks that it gets bounds
 * from (10, 0) to (50, 40) and converts to the same shapes as that EMF.
 */
using System.Linq;
using Xunit;
using static Sylavel.EmfToXaml.Tests.Metafiles;

namespace Sylavel.EmfToXaml.Tests
{
	public class WmfTests
	{
		/// <summary>The first ten records of LibraryTests.Drawing, as WMF records (y before x, COLORREF in two words).</summary>
		internal static readonly int[][] Drawing =
		{
			new[] { 0x0103, 8 },
			new[] { 0x020C, 100, 200 },
			new[] { 0x020E, 100, 100 },
			new[] { 0x020B, 0, 10 },
			new[] { 0x02FA, 0, 3, 0, 200, 0 },
			new[] { 0x012D, 0 },
			new[] { 0x02FC, 0, 0, 255, 0 },
			new[] { 0x012D, 1 },
			new[] { 0x0418, 40, 50, 20, 10 },
			new[] { 0x0324, 3, 10, 0, 30, 0, 30, 20 },
		};

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void WmfLoadsListsAndConvertsAsTheSameEmf(bool placeable)
		{
			// Only ten EMF records are taken, to match the ten WMF records; both builders add
			// their own header and end record.
			string emf = Emf(LibraryTests.Drawing.Take(10).ToArray()), wmf = Wmf(placeable, Drawing);
			using (var expected = new EmfMetafile(emf))
			using (var metafile = new EmfMetafile(wmf))
			{
				Assert.Equal(expected.GetMetafileRecords().Cast<EmfMetaRecord>().Select(r => r.IType),
					metafile.GetMetafileRecords().Cast<EmfMetaRecord>().Select(r => r.IType));
				Assert.Equal(System.Drawing.Rectangle.FromLTRB(10, 0, 50, 40), metafile.Header.Bounds);
			}
			string shapes = LibraryTests.Shapes(LibraryTests.Convert(wmf));
			// The pen's colour words 200 and 0 read as red 200 (C8), green 0 and blue 0, which
			// gives #C80000.
			Assert.Contains("Polygon Points=0,0 10,0 10,20 Stroke=#C80000 StrokeThickness=3 Fill=Blue", shapes);
			Assert.Equal(LibraryTests.Shapes(LibraryTests.Convert(emf)), shapes);
		}
	}
}
