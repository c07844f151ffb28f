using System;

namespace CalvaVan.Mechanicus
{
	/// <summary>
	/// A solid box: Side1 to Side3 are its full edges, at right angles. Link position i is the
	/// corner where bits 0, 1 and 2 of i take the + half of Side1, Side2 and Side3.
	/// </summary>
	public class Box : Object
	{
		const double Gravity = 9.81;

		public Vector Origin, Side1, Side2, Side3;
		public Vector Velocity, Spin;
		private Vector force, torque;

		public Box(Vector origin, Vector side1, Vector side2, Vector side3, double mass)
		{
			Origin = origin;
			Side1 = side1;
			Side2 = side2;
			Side3 = side3;
			Mass = mass;
		}

		private Vector Corner(int index)
		{
			return Side1*((index&1)-0.5)+Side2*((index>>1&1)-0.5)+Side3*((index>>2&1)-0.5);
		}

		public override Vector LinkPosition(int index)
		{
			return Origin+Corner(index);
		}

		public override Vector LinkVelocity(int index)
		{
			return Velocity+Spin.Cross(Corner(index));
		}

		public override void Push(int index, Vector force)
		{
			this.force += force;
			torque += Corner(index).Cross(force);
		}

		/// <summary>
		/// Semi-implicit Euler: the speeds change first, then the box moves and turns by them.
		/// </summary>
		public override void Step(double seconds)
		{
			if(Mass>0)
			{
				Velocity += (force/Mass-new Vector(0,0,Gravity))*seconds;
				Spin += (Turn(Side1,Side2,Side3)+Turn(Side2,Side3,Side1)+Turn(Side3,Side1,Side2))*seconds;
				Origin += Velocity*seconds;
				double angle = Spin.Length*seconds;
				if(angle>0)
				{
					Vector axis = Spin/Spin.Length;
					Side1 = Rotate(Side1,axis,angle);
					Side2 = Rotate(Side2,axis,angle);
					Side3 = Rotate(Side3,axis,angle);
				}
			}
			force = torque = new Vector();
		}

		// The angular acceleration about a side, whose moment of inertia is Mass/12 times the
		// squares of the two other sides.
		private Vector Turn(Vector side, Vector other1, Vector other2)
		{
			double inertia = Mass/12*(other1.Dot(other1)+other2.Dot(other2));
			return side*(side.Dot(torque)/side.Dot(side)/inertia);
		}

		private static Vector Rotate(Vector v, Vector axis, double angle)
		{
			return v*Math.Cos(angle)+axis.Cross(v)*Math.Sin(angle)+axis*(axis.Dot(v)*(1-Math.Cos(angle)));
		}
	}
}
