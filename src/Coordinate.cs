using UnityEngine;

public class Coordinate
{
	private int _x;
	private int _y;
	/// <summary>
	/// Shared mutable reference is safe only because the type has no setters.
	/// </summary>
	public static Coordinate zero = new Coordinate(0, 0);
	
	public Coordinate(int x, int y)
	{
		_x = x;
		_y = y;
	}

	public int X
	{
		get { return _x; }
	}

	public int Y
	{
		get { return _y; }
	}
	
	public Vector3 Position
	{
		get
		{
			Vector3 location = new Vector3(_x,_y,0.0f);
			return location;	
		}
	}
	
	//Overloaded so that OrderedDict can perform equality checks using generics
	public bool Equals(Coordinate other) 
	{
		return this == other;
    }
	
	//Overload so HashMaps can compare two different coordinate references for equivalence
	public override bool Equals(object obj) 
	{
        return obj is Coordinate && Equals((Coordinate) obj);
    }
	
	//Overload so HashMaps can hash a coordinate
	public override int GetHashCode() {
		//Return a hash that will be the combination of the first 16 bits
		//of x and y.  This will safely hash the coordinate for all positive x,y  below 65535
		//which is minimum a coordinate system to 65535 x 65535 playing area.
		return (_x << 16) | _y;
	}
	
	public override string ToString()
	{
		return _x + ", " + _y;	
	}
	
	
	public static Coordinate operator+ (Coordinate a, Coordinate b)
	{
		return new Coordinate(a._x + b._x, a._y + b._y);
	}
	
	public static Coordinate operator- (Coordinate a, Coordinate b)
	{
		return new Coordinate(a._x - b._x, a._y - b._y);
	}
	
	public static bool operator== (Coordinate a, Coordinate b)
	{
		// Null equals only null.
		if ((object)a == null || (object)b == null)
			return (object)a == (object)b;
		return (a._x == b._x) && (a._y == b._y);
	}
	
	public static bool operator!= (Coordinate a, Coordinate b)
	{
		return !(a == b);
	}
}
