namespace CalvaVan.Mechanicus
{
	/// <summary>
	/// A body of the world. A mass of 0 holds it in place.
	/// </summary>
	public abstract class Object
	{
		public double Mass;

		public abstract Vector LinkPosition(int index);
		public abstract Vector LinkVelocity(int index);

		/// <summary>Adds a force at a link position until the next Step.</summary>
		public abstract void Push(int index, Vector force);

		/// <summary>Moves the body by gravity and the forces pushed on it.</summary>
		public abstract void Step(double seconds);
	}
}
