using System;
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;

namespace CalvaVan.Mechanicus
{
	/// <summary>
	/// The objects and links of a .world file, in file order; README.md gives the format.
	/// </summary>
	public class World
	{
		public ArrayList Objects = new ArrayList();
		public ArrayList Links = new ArrayList();

		/// <summary>Reads the whole stream and closes it.</summary>
		public World(Stream stream)
		{
			using(StreamReader reader = new StreamReader(stream))
			{
				string line;
				while((line = reader.ReadLine())!=null)
				{
					string[] w = line.Split((char[])null,StringSplitOptions.RemoveEmptyEntries);
					if(w.Length==0||w[0].StartsWith("#"))
						continue;
					try
					{
						Read(w);
					}
					catch(Exception e)
					{
						throw new FormatException("Bad world line: "+line,e);
					}
				}
			}
		}

		private void Read(string[] w)
		{
			double[] n = new double[w.Length];
			for(int i=1;i<w.Length;i++)
				n[i] = double.Parse(w[i],CultureInfo.InvariantCulture);
			if(w[0]=="box"&&w.Length==14)
			{
				Objects.Add(new Box(new Vector(n[1],n[2],n[3]),new Vector(n[4],n[5],n[6]),
					new Vector(n[7],n[8],n[9]),new Vector(n[10],n[11],n[12]),n[13]));
			}
			else if(w[0]=="link"&&w.Length>=5&&w.Length%2==1)
			{
				IDictionary objects = new ListDictionary();
				for(int i=1;i<w.Length;i+=2)
					objects.Add(Objects[int.Parse(w[i])],int.Parse(w[i+1]));
				Links.Add(new Link(objects));
			}
			else
				throw new FormatException();
		}

		// A step is cut into parts no longer than this, for stiff links.
		const double MaxStep = 0.003;

		/// <summary>
		/// Advances the mechanics by the given time: the links push, then every object moves.
		/// </summary>
		public void Step(double seconds)
		{
			int parts = (int)Math.Ceiling(seconds/MaxStep);
			for(int i=0;i<parts;i++)
			{
				foreach(Link l in Links)
					l.Pull();
				foreach(Object o in Objects)
					o.Step(seconds/parts);
			}
		}
	}
}
