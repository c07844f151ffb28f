/*
 * Loads a world from a file, advances its simulation in fixed time steps and draws it in an
 * oblique projection centred on the window. Each timer tick or single click calls Step and then
 * Refresh, and the resulting Paint draws links as red polygons and boxes as black wireframes. A
 * double click starts or stops the timer. The button replaces the world with one read from a
 * chosen file.
 */
using System;
using System.Collections;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using CalvaVan.Mechanicus;

namespace CalvaVan.Mechanicus.UI
{
	public class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// With the 30 ms timer interval, each step is 1.0*30/1000 = 0.03 simulation time units.
		/// </summary>
		const double TimeScale = 1.0;
		/// <summary>
		/// Pixels drawn per world unit by Projection.
		/// </summary>
		const double WorldScale = 50.0;

		private World world;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.Timer timerStep;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Button button1;

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.timerStep = new System.Windows.Forms.Timer(this.components);
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.button1 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.Filter = "World files|*.world";
			this.openFileDialog1.Title = "Open world";
			// 
			// timerStep
			// 
			this.timerStep.Interval = 30;
			this.timerStep.Tick += new System.EventHandler(this.timerStep_Tick);
			// 
			// pictureBox1
			// 
			this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pictureBox1.Location = new System.Drawing.Point(32, 48);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(216, 176);
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// button1
			// 
			this.button1.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.button1.Location = new System.Drawing.Point(32, 8);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(80, 24);
			this.button1.TabIndex = 1;
			this.button1.Text = "button1";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 266);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																										this.button1,
																										this.pictureBox1});
			this.Name = "MainForm";
			this.Text = "Mechanicus";
			this.Click += new System.EventHandler(this.MainForm_Click);
			this.DoubleClick += new System.EventHandler(this.MainForm_DoubleClick);
			this.Paint += new PaintEventHandler(this.MainForm_Paint);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.Run(new MainForm());
		}

		public MainForm()
		{
			InitializeComponent();
			// Loads a world from a fixed path relative to the working directory, so the form can
			// only be built if that file opens.
			world = new World(File.Open(@"..\..\..\world\data\1.world",FileMode.Open,FileAccess.Read));
			this.WindowState = FormWindowState.Maximized;

			System.Diagnostics.FileVersionInfo fileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Windows.Forms.Application.StartupPath+@"\World.dll");
			Text = fileVersionInfo.ProductName+" "+fileVersionInfo.FileVersion;
			// The special-build label is appended only when it is non-empty.
			if(!fileVersionInfo.SpecialBuild.Equals(string.Empty))
				Text +=" ("+fileVersionInfo.SpecialBuild+")";
			Refresh();
		}

		private void MainForm_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			if(world!=null)
			{
				// Links are painted before objects, so box outlines are drawn over link lines.
				foreach(Link l in world.Links)
				{
					Draw(l,e.Graphics);
				}
				foreach(Object t in world.Objects)
				{
					// Only Box objects get an outline; every other object goes to the empty Draw
					// overload.
					if(t is Box)
						Draw(t as Box,e.Graphics);
					else
						Draw(t,e.Graphics);
				}
			}
			else
				Close();
		}

		/// <summary>
		/// Screen x = (Y-X)*cos30°*50 and screen y = ((X+Y)/2-Z)*50, both offset by half the form
		/// size, so larger Z moves a point up. For example, (1,0,0) lands 43 px left of centre and
		/// 25 px below it.
		/// </summary>
		private Point Projection(Vector v)
		{
			return new Point(
				(int)((v.Y-v.X)*0.86602540378443864676*WorldScale)+Size.Width/2,
				(int)(((v.X+v.Y)/2-v.Z)*WorldScale)+Size.Height/2);
		}

		/// <summary>
		/// Draws six faces, each a quad of corners at Origin plus or minus half of each side, so
		/// every edge is drawn twice. A NaN origin throws only after the faces are drawn.
		/// </summary>
		private void Draw(Box r, Graphics g)
		{
			Vector[] rectVectors = new Vector[]{
				r.Origin-r.Side1/2-r.Side2/2-r.Side3/2,
				r.Origin-r.Side1/2+r.Side2/2-r.Side3/2,
				r.Origin+r.Side1/2+r.Side2/2-r.Side3/2,
				r.Origin+r.Side1/2-r.Side2/2-r.Side3/2};
			DrawRect(rectVectors,g);

			rectVectors = new Vector[]{
				r.Origin-r.Side1/2-r.Side2/2+r.Side3/2,
				r.Origin-r.Side1/2+r.Side2/2+r.Side3/2,
				r.Origin+r.Side1/2+r.Side2/2+r.Side3/2,
				r.Origin+r.Side1/2-r.Side2/2+r.Side3/2};
			DrawRect(rectVectors,g);

			rectVectors = new Vector[]{
				r.Origin-r.Side1/2-r.Side2/2-r.Side3/2,
				r.Origin-r.Side1/2+r.Side2/2-r.Side3/2,
				r.Origin-r.Side1/2+r.Side2/2+r.Side3/2,
				r.Origin-r.Side1/2-r.Side2/2+r.Side3/2};
			DrawRect(rectVectors,g);

			rectVectors = new Vector[]{
				r.Origin+r.Side1/2-r.Side2/2-r.Side3/2,
				r.Origin+r.Side1/2+r.Side2/2-r.Side3/2,
				r.Origin+r.Side1/2+r.Side2/2+r.Side3/2,
				r.Origin+r.Side1/2-r.Side2/2+r.Side3/2};
			DrawRect(rectVectors,g);

			rectVectors = new Vector[]{
				r.Origin-r.Side1/2-r.Side2/2-r.Side3/2,
				r.Origin-r.Side1/2-r.Side2/2+r.Side3/2,
				r.Origin+r.Side1/2-r.Side2/2+r.Side3/2,
				r.Origin+r.Side1/2-r.Side2/2-r.Side3/2};
			DrawRect(rectVectors,g);

			rectVectors = new Vector[]{
				r.Origin-r.Side1/2+r.Side2/2-r.Side3/2,
				r.Origin-r.Side1/2+r.Side2/2+r.Side3/2,
				r.Origin+r.Side1/2+r.Side2/2+r.Side3/2,
				r.Origin+r.Side1/2+r.Side2/2-r.Side3/2};
			DrawRect(rectVectors,g);

			if(Double.IsNaN(r.Origin.X)||Double.IsNaN(r.Origin.Y)||Double.IsNaN(r.Origin.Z))
			{
				throw new ArgumentException("Origin is NaN!","r.Origin");
			}
				
		}

		/// <summary>
		/// DrawPolygon closes the shape from the last projected point back to the first.
		/// </summary>
		private void DrawRect(Vector[] v,Graphics g)
		{
			Point[] points = new Point[v.Length];
			for(int i=0;i<v.Length;i++)
			{
				points[i]=Projection(v[i]);
			}
			g.DrawPolygon(Pens.Black,points);
		}

		private void Draw(Object t, Graphics g)
		{
		}

		/// <summary>
		/// Each entry pairs an object with an integer that LinkPosition turns into a world point.
		/// The points are joined in enumeration order into a 2 px red closed polygon.
		/// </summary>
		private void Draw(Link l, Graphics g)
		{
			ArrayList points = new ArrayList();
			foreach(DictionaryEntry e in l.Objects)
			{
				points.Add(((Object)e.Key).LinkPosition((int)e.Value));
			}
			Point[] ps = new Point[points.Count];
			for(int i=0;i<points.Count;i++)
			{
				ps[i] = Projection((Vector)points[i]);
			}
			using(Pen pen = new Pen(Brushes.Red,2.0f))
			{
				g.DrawPolygon(pen,ps);
			}
		}

		private void timerStep_Tick(object sender, System.EventArgs e)
		{
			world.Step(TimeScale*timerStep.Interval/1000);
			Refresh();
		}

		private void MainForm_Click(object sender, System.EventArgs e)
		{
			// Advances one step even while the timer is stopped.
			world.Step(TimeScale*timerStep.Interval/1000);
			Refresh();
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			if(openFileDialog1.ShowDialog()==DialogResult.OK)
			{
				world = new World(openFileDialog1.OpenFile());
				Refresh();
			}
		}

		private void MainForm_DoubleClick(object sender, System.EventArgs e)
		{
			// The timer starts out disabled, so the simulation runs only after the first double
			// click.
			timerStep.Enabled = !timerStep.Enabled;
		}
	}
}
