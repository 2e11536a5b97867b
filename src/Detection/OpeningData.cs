/*
 * Holds the geometry of a single opening: position, run direction, top direction, sizes, level id
 * and two flags, and supports .NET binary serialization. Size fields start as NaN to mark them as
 * unset. GetRotateTransform builds the opening's local frame from the two directions, and GetLevel
 * resolves LevelId in a document. Serialization writes only the position, the two directions and
 * the four sizes. After a round trip, InnerFaceRadius is NaN again, LevelId is null and both flags
 * are false.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Autodesk.Revit.DB;
using RevitCommon;

namespace Detection
{
	[Serializable]
	public class OpeningData : ISerializable
	{
		private bool insulation;
		private bool orthogonal;
		private XYZ position;
		private XYZ direction;
		private double width;
		private double height;
		private double diameter;
		private double length;
		private XYZ topDirection;
		private ElementId levelId;

		private double innerFaceRadius;

		[MethodImpl( MethodImplOptions.NoInlining )]
		public OpeningData()
		{
			// NaN means not set. NaN never compares equal, even to itself, so test it with
			// double.IsNaN rather than ==.
			width = double.NaN;
			height = double.NaN;
			diameter = double.NaN;
			length = double.NaN;
			innerFaceRadius = double.NaN;
		}
		
		public bool Insulation
		{
			[MethodImpl( MethodImplOptions.NoInlining )]
			get => insulation;
			
			[MethodImpl( MethodImplOptions.NoInlining )]
			set => insulation = value;
		}
		
		public bool Orthogonal
		{
			[MethodImpl( MethodImplOptions.NoInlining )]
			get => orthogonal;
			
			[MethodImpl( MethodImplOptions.NoInlining )]
			set => orthogonal = value;
		}

		public XYZ Position
		{
			[MethodImpl( MethodImplOptions.NoInlining )]
			get => position;
			
			[MethodImpl( MethodImplOptions.NoInlining )]
			set => position = value;
		}

		public XYZ Direction
		{
			[MethodImpl( MethodImplOptions.NoInlining )]
			get => direction;
			
			[MethodImpl( MethodImplOptions.NoInlining )]
			set => direction = value;
		}

		public double Width
		{
			[MethodImpl( MethodImplOptions.NoInlining )]
			get => width;
			
			[MethodImpl( MethodImplOptions.NoInlining )]
			set => width = value;
		}

		public double Height
		{
			[MethodImpl( MethodImplOptions.NoInlining )]
			get => height;
			
			[MethodImpl( MethodImplOptions.NoInlining )]
			set => height = value;
		}

		public double Diameter
		{
			[MethodImpl( MethodImplOptions.NoInlining )]
			get => diameter;
			
			[MethodImpl( MethodImplOptions.NoInlining )]
			set => diameter = value;
		}

		public double Length
		{
			[MethodImpl( MethodImplOptions.NoInlining )]
			get => length;
			
			[MethodImpl( MethodImplOptions.NoInlining )]
			set => length = value;
		}

		/// <summary>
		/// Top direction of opening
		/// </summary>
		public XYZ TopDirection
		{
			[MethodImpl( MethodImplOptions.NoInlining )]
			get => topDirection;
			
			[MethodImpl( MethodImplOptions.NoInlining )]
			set => topDirection = value;
		}

		public ElementId LevelId
		{
			[MethodImpl( MethodImplOptions.NoInlining )]
			get => levelId;
			
			[MethodImpl( MethodImplOptions.NoInlining )]
			set => levelId = value;
		}
		
		/// <summary>Radius to inner face of pipe.</summary>
		public double InnerFaceRadius
		{
			[MethodImpl( MethodImplOptions.NoInlining )]
			get => innerFaceRadius;
			
			[MethodImpl( MethodImplOptions.NoInlining )]
			set => innerFaceRadius = value;
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public Level GetLevel( Document doc )
		{
			// Gives null for an invalid id, and also when the element found is not a Level.
			if( !ElementIdUtils.IsValid( LevelId ) )
				return null;
			
			return doc.GetElement( LevelId ) as Level;
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public Transform GetRotateTransform()
		{
			// Only the basis vectors are set. The origin stays at zero, so the transform rotates
			// but does not move anything to Position.
			var trans = Transform.Identity;

			// Y follows the run direction, Z the top direction, and X = Y × Z makes the frame
			// right-handed. For example, Direction (1,0,0) and TopDirection (0,0,1) give X =
			// (0,-1,0). The two inputs are not checked for being perpendicular; if they are not,
			// the basis is not orthonormal.
			trans.BasisY = Direction.Normalize();
			trans.BasisZ = TopDirection.Normalize();
			trans.BasisX = trans.BasisY.CrossProduct( trans.BasisZ );

			return trans;
		}

		//--------- .NET Serialization ----------

		[MethodImpl( MethodImplOptions.NoInlining )]
		protected OpeningData( SerializationInfo info, StreamingContext context )
		{
			// This constructor does not run the default one, so the NaN defaults are set here
			// again for the fields that are not read back.
			width = double.NaN;
			height = double.NaN;
			diameter = double.NaN;
			length = double.NaN;
			innerFaceRadius = double.NaN;

			// The key names must match those written by GetObjectData. info.GetDouble throws
			// SerializationException for a missing key.
			var x = info.GetDouble( "PositionX" );
			var y = info.GetDouble( "PositionY" );
			var z = info.GetDouble( "PositionZ" );
			Position = new XYZ( x, y, z );

			x = info.GetDouble( "DirectionX" );
			y = info.GetDouble( "DirectionY" );
			z = info.GetDouble( "DirectionZ" );
			Direction = new XYZ( x, y, z );

			x = info.GetDouble( "TopDirectionX" );
			y = info.GetDouble( "TopDirectionY" );
			z = info.GetDouble( "TopDirectionZ" );
			TopDirection = new XYZ( x, y, z );

			Width = info.GetDouble( "Width" );
			Height = info.GetDouble( "Height" );
			Diameter = info.GetDouble( "Diameter" );
			Length = info.GetDouble( "Length" );
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		[SecurityPermission( SecurityAction.Demand, SerializationFormatter = true )]
		public void GetObjectData( SerializationInfo info, StreamingContext context )
		{
			// Position, Direction and TopDirection must be non-null here, because their
			// coordinates are read directly.
			info.AddValue( "PositionX", Position.X );
			info.AddValue( "PositionY", Position.Y );
			info.AddValue( "PositionZ", Position.Z );
			info.AddValue( "DirectionX", Direction.X );
			info.AddValue( "DirectionY", Direction.Y );
			info.AddValue( "DirectionZ", Direction.Z );
			info.AddValue( "TopDirectionX", TopDirection.X );
			info.AddValue( "TopDirectionY", TopDirection.Y );
			info.AddValue( "TopDirectionZ", TopDirection.Z );
			info.AddValue( "Width", Width );
			info.AddValue( "Height", Height );
			info.AddValue( "Diameter", Diameter );
			info.AddValue( "Length", Length );
		}
	}
}
