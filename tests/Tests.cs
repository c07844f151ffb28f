/*
 * Checks the program two ways: MainForm is built through a subclass that renders it into a 500 by
 * 500 bitmap and raises its clicks directly, and pictures are compared by pixel colour; worlds are
 * parsed from in-memory text and stepped, with asserts on positions, sides and link distances.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using CalvaVan.Mechanicus.UI;
using Xunit;

namespace CalvaVan.Mechanicus.Tests
{
	public class Tests
	{
		/// <summary>MainForm as the program starts it, with its mouse events raised by hand.</summary>
		class Form : MainForm
		{
			public Bitmap Picture()
			{
				// Resizing first makes every picture cover the area that Count and Same scan.
				Size = new Size(500,500);
				Bitmap b = new Bitmap(500,500);
				DrawToBitmap(b,new Rectangle(0,0,500,500));
				return b;
			}

			public void RaiseClick()
			{
				OnClick(EventArgs.Empty);
			}

			public void RaiseDoubleClick()
			{
				OnDoubleClick(EventArgs.Empty);
			}
		}

		static int Count(Bitmap b, Color c)
		{
			int n = 0;
			// One flat index walks the bitmap row by row: i=1234 reads x=234, y=2.
			for(int i=0;i<500*500;i++)
				if(b.GetPixel(i%500,i/500).ToArgb()==c.ToArgb())
					n++;
			return n;
		}

		static bool Same(Bitmap a, Bitmap b)
		{
			for(int i=0;i<500*500;i++)
				if(a.GetPixel(i%500,i/500)!=b.GetPixel(i%500,i/500))
					return false;
			return true;
		}

		static void Pump(int milliseconds)
		{
			// Handles window messages until the time is up, so the form can act on its own
			// meanwhile.
			DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
			while(DateTime.Now<end)
				Application.DoEvents();
		}

		static World Read(string text)
		{
			return new World(new MemoryStream(Encoding.ASCII.GetBytes(text)));
		}

		[Fact]
		public void StartsWithTitleAndDrawsTheWorld()
		{
			Form f = new Form();
			Assert.Equal("Mechanicus 1.0.0.0",f.Text);
			Bitmap p = f.Picture();
			Assert.InRange(Count(p,Color.Black),500,9999);
			Assert.InRange(Count(p,Color.Red),50,9999);
		}

		[Fact]
		public void ClickSteps()
		{
			Form f = new Form();
			Bitmap before = f.Picture();
			f.RaiseClick();
			Assert.False(Same(before,f.Picture()));
		}

		[Fact]
		public void DoubleClickRunsAndStopsStepping()
		{
			Form f = new Form();
			f.RaiseDoubleClick();
			Bitmap before = f.Picture();
			Pump(300);
			Assert.False(Same(before,f.Picture()));
			f.RaiseDoubleClick();
			Pump(100);
			before = f.Picture();
			Pump(300);
			Assert.True(Same(before,f.Picture()));
		}

		[Fact]
		public void ReadsInFileOrder()
		{
			World w = Read("# two boxes\n\nbox 1 2 3  1 0 0  0 1 0  0 0 1  0\nbox 4 5 6.5  1 0 0  0 2 0  0 0 1  2\nlink 1 3 0 4");
			Assert.Equal(2,w.Objects.Count);
			Box b = (Box)w.Objects[1];
			Assert.Equal(2,b.Mass);
			// Position 3 takes the + half of Side1 and Side2 and the - half of Side3:
			// (4,5,6.5)+(0.5,1,-0.5) = (4.5,6,6).
			Assert.Equal(new Vector(4.5,6,6),b.LinkPosition(3));
			Link l = (Link)Assert.Single(w.Links);
			// The link keeps file order, object 1 before object 0, with position indexes 3 and 4.
			Assert.Equal(new object[]{b,w.Objects[0]},new ArrayList(l.Objects.Keys).ToArray());
			Assert.Equal(new object[]{3,4},new ArrayList(l.Objects.Values).ToArray());
		}

		[Fact]
		public void BadLinesThrowQuotingTheLine()
		{
			// Each line fails differently after a valid box: an unknown word, a non-number, and a
			// link to a missing object 1.
			foreach(string line in new string[]{"ball 0 0 0","box 0 0 0  1 0 0  0 1 0  0 0 x  1","link 0 0 1 0"})
				Assert.Contains(line,Assert.Throws<FormatException>(() => Read("box 0 0 0  1 0 0  0 1 0  0 0 1  1\n"+line)).Message);
		}

		[Fact]
		public void FreeBoxFallsByHalfGTSquared()
		{
			World w = Read("box 0 0 0  1 0 0  0 1 0  0 0 1  1");
			for(int i=0;i<100;i++)
				w.Step(0.03);
			// Three seconds of free fall drop 9.81*9/2 = 44.145; the range allows for stepping
			// error.
			Assert.InRange(((Box)w.Objects[0]).Origin.Z,-44.25,-44.05);
		}

		// A fixed box holds one of mass 10 that holds one of mass 0.1, all starting side by side.
		[Fact]
		public void HungBoxesKeepTheirLinksAndTurnWhileTheFixedBoxStaysPut()
		{
			World w = Read("box 0 0 0  1 0 0  0 1 0  0 0 1  0\nbox 1.5 0 0  1 0 0  0 1 0  0 0 1  10\nbox 3 0 0  1 0 0  0 1 0  0 0 1  0.1\nlink 0 1 1 0\nlink 1 1 2 0");
			Box fixedBox = (Box)w.Objects[0], hung = (Box)w.Objects[1], end = (Box)w.Objects[2];
			for(int i=0;i<2000;i++)
			{
				w.Step(0.03);
				// Linked corners start 0.5 apart, e.g. fixed corner 1 at (0.5,-0.5,-0.5) and hung
				// corner 0 at (1,-0.5,-0.5).
				Assert.InRange((hung.LinkPosition(0)-fixedBox.LinkPosition(1)).Length,0.2,0.8);
				Assert.InRange((end.LinkPosition(0)-hung.LinkPosition(1)).Length,0.2,0.8);
			}
			Assert.Equal(new Vector(0,0,0),fixedBox.Origin);
			Assert.Equal(new Vector(1,0,0),fixedBox.Side1);
			// Side1 leaving X shows the hung box turned; the next two checks show rotation kept
			// the sides unit and square.
			Assert.InRange(hung.Side1.X,-1,0.9);
			Assert.InRange(hung.Side1.Length+hung.Side2.Length+hung.Side3.Length,3-1e-9,3+1e-9);
			Assert.InRange(hung.Side1.Dot(hung.Side2),-1e-9,1e-9);
		}
	}
}
