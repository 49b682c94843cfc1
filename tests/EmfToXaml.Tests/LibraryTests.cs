/*
 * xUnit tests that build small enhanced metafiles from record tables with the Emf helper, then
 * check the library end to end. They cover header reading, record parsing with the drawing context
 * each record sees, XAML conversion, the choice of containers, per-record hooks, object selection,
 * malformed records and playback callbacks. Convert opens the metafile and converter, applies an
 * optional setup, converts, and parses the written XAML into an XmlDocument. Shapes and Path
 * reduce that document to short strings for the assertions to compare. Drawing is the shared
 * fixture that most tests use whole or in slices.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;
using static Sylavel.EmfToXaml.Tests.Metafiles;

namespace Sylavel.EmfToXaml.Tests
{
	public class LibraryTests
	{
		/// <summary>A pen, a brush, an ellipse, a polygon and a polypolygon in an anisotropic mapping.</summary>
		internal static int[][] Drawing =
		{
			new[] { EmrSetMapMode, 8 },
			new[] { EmrSetWindowExtEx, 200, 100 },
			new[] { EmrSetViewportExtEx, 100, 100 },
			new[] { EmrSetWindowOrgEx, 10, 0 },
			new[] { EmrCreatePen, 1, 0, 3, 0, Rgb(200, 0, 0) },
			new[] { EmrSelectObject, 1 },
			new[] { EmrCreateBrushIndirect, 2, 0, Rgb(0, 0, 255), 0 },
			new[] { EmrSelectObject, 2 },
			new[] { EmrEllipse, 10, 20, 50, 40 },
			new[] { EmrPolygon16, 10, 0, 30, 20, 3, Pt(10, 0), Pt(30, 0), Pt(30, 20) },
			new[] { EmrPolyPolygon16, 0, 0, 30, 30, 2, 6, 3, 3, Pt(10, 0), Pt(30, 0), Pt(30, 20), Pt(50, 10), Pt(70, 10), Pt(70, 30) },
		};

		internal static XmlDocument Convert(string path, Action<EmfToXamlConverter> setup = null)
		{
			using (var metafile = new EmfMetafile(path))
			using (var converter = new EmfToXamlConverter(metafile))
			{
				// The setup runs before ConvertToXaml, so the options and event handlers it sets
				// apply to this conversion.
				setup?.Invoke(converter);
				var writer = new StringWriter();
				converter.ConvertToXaml(writer);
				var doc = new XmlDocument();
				doc.LoadXml(writer.ToString());
				return doc;
			}
		}

		internal static string Shapes(XmlDocument doc)
		{
			// Elements are matched by local name, so the XAML namespace plays no part. Each shape
			// becomes one line holding its name and its name=value attributes in document order,
			// which the expected strings depend on.
			return string.Join("\n", doc.SelectNodes("//*[local-name()='Ellipse' or local-name()='Polygon' or local-name()='Path']")
				.Cast<XmlElement>().Select(e => e.LocalName + " " + string.Join(" ", e.Attributes.Cast<XmlAttribute>().Select(a => a.Name + "=" + a.Value))));
		}

		[Fact]
		public void LoadReadsTheHeaderAndRefusesMissingFiles()
		{
			IntPtr handle;
			using (var metafile = new EmfMetafile(Emf(Drawing)))
			{
				handle = metafile.HandleEmf;
				Assert.Equal(108, metafile.Header.Size);
				Assert.Equal(Rectangle.FromLTRB(0, 0, 100, 100), metafile.Header.Bounds);
				Assert.Equal(Rectangle.FromLTRB(0, 0, 2646, 2646), metafile.Header.Frame);
			}
			// The using block has disposed the metafile, so the GDI header query on its old handle
			// returns 0, which shows that the handle was released.
			Assert.Equal(0u, Interop.GDI32.GetEnhMetaFileHeader(handle, 0, IntPtr.Zero));
			Assert.Throws<ArgumentNullException>(() => new EmfMetafile(null));
			Assert.Throws<FileNotFoundException>(() => new EmfMetafile("/nonexistent/file.emf"));
		}

		[Fact]
		public void RecordsFollowTheFileWithTheirContext()
		{
			string path = Emf(new[] { EmrGdiComment, 4, 0x41424344 }, new[] { EmrSetBkColor, Rgb(0, 255, 0) },
				new[] { EmrCreatePalette, 1, 0x300 | 2 << 16, Rgb(1, 2, 3), Rgb(4, 5, 6) }, new[] { EmrSetPixelV, 1, 1, 0 },
				Drawing[0], Drawing[1], Drawing[2], Drawing[3], Drawing[4], Drawing[5], Drawing[8], new[] { EmrExtSelectClipRgn, 0, 5 });
			using (var metafile = new EmfMetafile(path))
			{
				EmfMetaRecordsCollection records = metafile.GetMetafileRecords();
				// The header at index 0, the SetPixelV record at 4 and the end-of-file record at
				// 13 all parse as UnknowMetaRecord. The listed records fill indexes 1 to 12 in
				// file order.
				Assert.Equal(new[] { typeof(UnknowMetaRecord), typeof(GdiComment), typeof(SetBackColor), typeof(CreatePalette),
					typeof(UnknowMetaRecord), typeof(SetMapMode), typeof(SetWindowExtEx), typeof(SetViewPortExtEx), typeof(SetWindowOrgEx),
					typeof(CreatePen), typeof(SelectObject), typeof(Ellipse), typeof(ExtSelectClipRegion), typeof(UnknowMetaRecord) },
					records.Cast<EmfMetaRecord>().Select(r => r.GetType()));
				Assert.Equal(EmfMetaRecordTypes.Eof, records[13].IType);
				// The comment's int 0x41424344 is stored little-endian, so its bytes come back
				// reversed as 44 43 42 41.
				Assert.Equal(new byte[] { 0x44, 0x43, 0x42, 0x41 }, ((GdiComment)records[1]).Comment);
				// The palette record packs the LOGPALETTE version 0x300 into the low word and the
				// entry count 2 into the high word. Entry 1 is the second colour, 4,5,6.
				Assert.Equal(Color.FromArgb(4, 5, 6), ((CreatePalette)records[3]).Palette.Entries[1].EntryColor);
				Assert.Equal(RegionSelectionMode.Copy, ((ExtSelectClipRegion)records[12]).Mode);

				MetaFileContext context = records[11].Context;
				Assert.Equal(MapModes.Anisotropic, context.MapMode);
				Assert.Equal(new Size(200, 100), context.WindowExtent);
				Assert.Equal(new Point(10, 0), context.WindowOrigin);
				// Each scale factor is the viewport extent over the window extent: 100/200 gives
				// 0.5 on x, and 100/100 gives 1 on y.
				Assert.Equal(0.5f, context.ScaleXFactor);
				Assert.Equal(1f, context.ScaleYFactor);
				// The colours are compared by ToArgb because the known colour Lime and a colour
				// built from RGB values are not Equal as Color values.
				Assert.Equal(Color.Lime.ToArgb(), context.BackColor.ToArgb());
				Assert.Equal(Color.FromArgb(200, 0, 0).ToArgb(), context.CurrentPen.Color.ToArgb());
				Assert.Equal(3, records[13].Context.RecordsSkipped);
				// Record 5 comes before CreatePen and SelectObject, so no pen is current there.
				// Each record's context is the state at its own position, not the state at the end
				// of the file.
				Assert.Null(records[5].Context.CurrentPen);
			}
		}

		[Fact]
		public void ConvertWritesShapesMappedThroughTheViewport()
		{
			XmlDocument doc = Convert(Emf(Drawing));
			Assert.Equal("Viewbox", doc.DocumentElement.LocalName);
			Assert.Equal(XamlConstants.XamlNamespace, doc.DocumentElement.NamespaceURI);
			Assert.Equal("Canvas", doc.DocumentElement.FirstChild.LocalName);
			// The window origin has x 10, and the scale is 0.5 on x and 1 on y. So the ellipse box
			// 10,20 to 50,40 gives Left (10−10)×0.5 = 0, Top 20, Width 40×0.5 = 20 and Height 20.
			// Polygon point 30,20 becomes 10,20, and pen red 200 is hex C8.
			Assert.Equal(
				"Ellipse Canvas.Left=0 Canvas.Top=20 Width=20 Height=20 Stroke=#C80000 StrokeThickness=3 Fill=Blue\n" +
				"Polygon Points=0,0 10,0 10,20 Stroke=#C80000 StrokeThickness=3 Fill=Blue\n" +
				"Path Data= M 0 0 L 10 0 L 10 20 Z M 20 10 L 30 10 L 30 30 Z Stroke=#C80000 StrokeThickness=3 Fill=Blue",
				Shapes(doc));

			// Extents set again replace the old ones; a text colour with its high bit set is read as none
			string again = Emf(new[] { new[] { EmrSetTextColor, -1 } }.Concat(Drawing.Take(3)).Concat(Drawing.Skip(1)).ToArray());
			Assert.Equal(Shapes(doc), Shapes(Convert(again)));

			// A size is scaled, and not moved by the window origin (10, 0)
			using (var metafile = new EmfMetafile(Emf(Drawing)))
				Assert.Equal(new SizeF(20, 20), EmfToXamlConverter.SizeToViewPort(new Size(40, 20), metafile.GetMetafileRecords()[9]));
		}

		[Fact]
		public void ContainersFollowScrollableAndScale()
		{
			string path = Emf(Drawing);
			// Path follows only first children, so it shows the nesting along the first branch.
			// Setting Scrollable puts a ScrollViewer where the default has a Viewbox.
			Assert.Equal("ScrollViewer/Canvas/Ellipse", Path(Convert(path, c => c.Scrollable = true)));
			// With a transform and a scale set, the root is a Canvas with no Viewbox, and ScaleX
			// and ScaleY are written as given.
			XmlDocument scaled = Convert(path, c => { c.SurroundWithTransform = true; c.Scale = new SizeF(2f, 0.5f); });
			Assert.Equal("Canvas/TransformDecorator/TransformDecorator.Transform/ScaleTransform", Path(scaled));
			XmlElement scale = (XmlElement)scaled.GetElementsByTagName("ScaleTransform")[0];
			Assert.Equal("2", scale.GetAttribute("ScaleX"));
			Assert.Equal("0.5", scale.GetAttribute("ScaleY"));
			// The second Canvas in document order is the inner one, and it still holds the three
			// shapes.
			Assert.Equal(3, scaled.GetElementsByTagName("Canvas")[1].ChildNodes.Count);
			// A transform with no scale set keeps the Viewbox at the root.
			Assert.Equal("Viewbox/Canvas/TransformDecorator/TransformDecorator.Transform/ScaleTransform",
				Path(Convert(path, c => c.SurroundWithTransform = true)));
		}

		private static string Path(XmlDocument doc)
		{
			var names = new List<string>();
			// Only first children are followed, so sibling elements are never visited.
			for (XmlNode node = doc.DocumentElement; node != null; node = node.FirstChild)
				names.Add(node.LocalName);
			return string.Join("/", names);
		}

		[Fact]
		public void BeforeConvertRecordSkipsAndAfterConvertRecordReports()
		{
			var reported = new List<string>();
			EmfToXamlConverter used = null;
			XmlDocument doc = Convert(Emf(Drawing), c =>
			{
				used = c;
				c.BeforeConvertRecord += (s, e) => e.Skip = e.MetaRecord.IType == EmfMetaRecordTypes.Polygon16;
				c.AfterConvertRecord += (s, e) => reported.Add(e.MetaRecord.IType + (e.Convertible ? "" : "!"));
			});
			Assert.Equal(new[] { "Ellipse", "Path" }, doc.DocumentElement.FirstChild.ChildNodes.Cast<XmlNode>().Select(n => n.LocalName));
			// Every record, including the skipped Polygon16, still reaches AfterConvertRecord.
			// Only the header is marked not convertible, while the skipped polygon is missing from
			// the canvas.
			Assert.Equal("Header! SetMapMode SetWindowExtEx SetViewPortExtEx SetWindowOrgEx CreatePen SelectObject CreateBrushIndirect " +
				"SelectObject Ellipse Polygon16 PolyPolygon16 Eof", string.Join(" ", reported));
			Assert.Equal(2, used.Skipped);
		}

		[Fact]
		public void ObjectsFollowCreateSelectDeleteAndStockObjects()
		{
			string path = Emf(Drawing[4], Drawing[5], Drawing[6], Drawing[7], new[] { EmrDeleteObject, 1 },
				new[] { EmrSelectObject, unchecked((int)0x80000005) }, new[] { EmrSelectObject, unchecked((int)0x80000007) },
				new[] { EmrSelectObject, unchecked((int)0x80000000) }, new[] { EmrSelectObject, unchecked((int)0x80000008) },
				new[] { EmrSelectPalette, 2 });
			using (var metafile = new EmfMetafile(path))
			{
				EmfMetaRecordsCollection r = metafile.GetMetafileRecords();
				// The records are: 0 header, 1 CreatePen, 2 select pen, 3 CreateBrushIndirect, 4
				// select brush, 5 delete handle 1, stock selections at 6 to 9, and SelectPalette
				// at 10. A handle with its high bit set names a GDI stock object by its low bits:
				// 0 white brush, 5 null brush, 7 black pen, 8 null pen.
				Assert.Equal(Color.Blue, r[4].Context.CurrentBrush.Color);
				// Deleting handle 1, the selected pen, leaves no current pen.
				Assert.Null(r[5].Context.CurrentPen);
				Assert.Same(r[4].Context.CurrentBrush, r[5].Context.Objects[1]);
				Assert.Null(r[6].Context.CurrentBrush);
				Assert.Equal(Color.Black, r[7].Context.CurrentPen.Color);
				Assert.Equal(Color.White, r[8].Context.CurrentBrush.Color);
				Assert.True(r[9].Context.CurrentPen.IsNull);
				// Record 2's context still holds the red pen, because later deletes and stock
				// selections do not reach back into earlier records' contexts.
				Assert.Equal(Color.FromArgb(200, 0, 0).ToArgb(), r[2].Context.CurrentPen.Color.ToArgb());
				// A palette index past the palette's entries (here none) selects nothing
				Assert.Null(r[10].Context.CurrentPalette);
			}
		}

		[Fact]
		public void RecordDataPastItsSizeIsRefused()
		{
			using (var metafile = new EmfMetafile(Emf(new[] { EmrGdiComment, 64, 0 })))
			{
				// The comment record claims 64 data bytes but carries only one zero int, so
				// reading the records must throw.
				Assert.Throws<ArgumentException>(() => metafile.GetMetafileRecords());
				// No part of the failed enumeration is kept as the file's records
				Assert.Throws<ArgumentException>(() => metafile.GetMetafileRecords());
			}
		}

		[Fact]
		public void PlayAsksTheCallbackForEachRecordUpToTheIndex()
		{
			using (var metafile = new EmfMetafile(Emf(Drawing)))
			{
				var asked = new List<int>();
				metafile.PlayAll(IntPtr.Zero, new Rectangle(0, 0, 10, 10), i => { asked.Add(i); return i == 2; });
				// Drawing yields 13 records: the header, 11 drawing records and the end-of-file
				// record. The callback is asked once for each of them, even though it returns true
				// for index 2.
				Assert.Equal(Enumerable.Range(0, 13), asked);
				asked.Clear();
				metafile.GetMetafileRecords()[4].PlayRecord(IntPtr.Zero, new Rectangle(0, 0, 10, 10), i => { asked.Add(i); return false; });
				// PlayRecord on record 4 asks only for indexes 0 to 4, which are the records up to
				// and including that one.
				Assert.Equal(Enumerable.Range(0, 5), asked);
			}
		}
	}
}
