using System.Collections;

namespace CalvaVan.Mechanicus
{
	/// <summary>
	/// Joins link positions of objects: a stiff, lightly damped spring holds every two of them
	/// at the distance they had when the link was made, so two that start together make a joint.
	/// </summary>
	public class Link
	{
		// Per second squared and per second, times the lightest movable mass in the link.
		const double Stiffness = 3000, Damping = 20;

		/// <summary>Each joined Object to the index of its link position, in file order.</summary>
		public IDictionary Objects;
		private double[,] lengths;

		public Link(IDictionary objects)
		{
			Objects = objects;
			Pull();
		}

		// Pushes the objects toward the held distances; the first call takes them as they are.
		public void Pull()
		{
			Object[] o = new Object[Objects.Count];
			int[] index = new int[o.Length];
			Objects.Keys.CopyTo(o,0);
			Objects.Values.CopyTo(index,0);
			double mass = 0;
			foreach(Object t in o)
				if(t.Mass>0&&(mass==0||t.Mass<mass))
					mass = t.Mass;
			bool first = lengths==null;
			if(first)
				lengths = new double[o.Length,o.Length];
			for(int i=0;i<o.Length;i++)
			{
				for(int j=i+1;j<o.Length;j++)
				{
					Vector d = o[j].LinkPosition(index[j])-o[i].LinkPosition(index[i]);
					double length = d.Length;
					if(first)
						lengths[i,j] = length;
					else if(length>0)
					{
						Vector u = d/length;
						double speed = u.Dot(o[j].LinkVelocity(index[j])-o[i].LinkVelocity(index[i]));
						Vector pull = u*(mass*(Stiffness*(length-lengths[i,j])+Damping*speed));
						o[i].Push(index[i],pull);
						o[j].Push(index[j],new Vector()-pull);
					}
				}
			}
		}
	}
}
