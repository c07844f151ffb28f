/*
 * Holds three doubles by value and builds each operation from component arithmetic; Length is the
 * square root of the dot product with itself.
 */
using System;

namespace CalvaVan.Mechanicus
{
	/// <summary>
	/// A point or direction in world units; Z is up.
	/// </summary>
	public struct Vector
	{
		public double X, Y, Z;

		public Vector(double x, double y, double z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		public double Length
		{
			get { return Math.Sqrt(Dot(this)); }
		}

		public double Dot(Vector v)
		{
			return X*v.X+Y*v.Y+Z*v.Z;
		}

		public Vector Cross(Vector v)
		{
			// Right-handed: (1,0,0) cross (0,1,0) gives (0,0,1).
			return new Vector(Y*v.Z-Z*v.Y,Z*v.X-X*v.Z,X*v.Y-Y*v.X);
		}

		public static Vector operator +(Vector a, Vector b)
		{
			return new Vector(a.X+b.X,a.Y+b.Y,a.Z+b.Z);
		}

		public static Vector operator -(Vector a, Vector b)
		{
			return new Vector(a.X-b.X,a.Y-b.Y,a.Z-b.Z);
		}

		public static Vector operator *(Vector v, double d)
		{
			return new Vector(v.X*d,v.Y*d,v.Z*d);
		}

		public static Vector operator /(Vector v, double d)
		{
			// Multiplies by the reciprocal, so dividing by zero gives infinite or NaN parts
			// instead of throwing.
			return v*(1/d);
		}
	}
}
