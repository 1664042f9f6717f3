/*
 * Computes a point on the line from BeginPoint toward EndPoint, measured either as a distance or
 * as a fraction of the segment. Both ends are read live on every access, and writes move EndPoint
 * rather than the computed point.
 */
using UnityEngine;

public class Vector3PointOnLine : BaseVector3
{
    public Vector3PointOnLine( IVector3 beginPoint, IVector3 endPoint, float length, LengthType lengthType )
    {
        BeginPoint = beginPoint;
        EndPoint = endPoint;
		Length = length;
		TypeOfLength = lengthType;
    }


	public IVector3 BeginPoint { get; set; }
    public IVector3 EndPoint { get; set; }
	public float Length { get; set; }
	public LengthType TypeOfLength { get; set; }


	public enum LengthType
	{
		Absolute = 0,
		Ratio = 1
	}
	


    protected override Vector3 OnGetVector3()
    {
        Vector3 startPoint = BeginPoint.Vector3;
        Vector3 endPoint = EndPoint.Vector3;
            
		Vector3 vectorOnLineFromBeginPoint = endPoint - startPoint;
		// Example: begin (0,0,0) and end (10,0,0) with Length 3 give (3,0,0) as Absolute and
		// (30,0,0) as Ratio. When the two ends coincide, normalized yields zero and the begin
		// point is returned.
		if ( TypeOfLength == LengthType.Absolute ) {
			vectorOnLineFromBeginPoint = vectorOnLineFromBeginPoint.normalized * Length;	
		} else
		if ( TypeOfLength == LengthType.Ratio ) {
			vectorOnLineFromBeginPoint *= Length;
		}

        return startPoint + vectorOnLineFromBeginPoint;
    }


    protected override void OnSetVector3( Vector3 val )
    {
		EndPoint.Vector3 = val;
    }


    protected override bool OnIsAvailable()
    {
		if ( BeginPoint == null || !BeginPoint.IsAvailable ) { return false; }
		if ( EndPoint == null || !EndPoint.IsAvailable ) { return false; }

		return true;
    }


    protected override bool OnIsReadOnly()
    {
		// Writability depends only on EndPoint, since that is the only thing a write changes.
		if ( EndPoint == null || EndPoint.IsReadOnly ) { return true; }

		return false;
    }
}
