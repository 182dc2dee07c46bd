/*
 * Records a snapshot of the eyes: the eyeball box's document offset, both pupils' positions inside
 * it, and the followable flag. Follow compares two snapshots with Compare to detect that movement
 * has stopped. Stare pushes one so that PopPupils can restore it.
 */
using System.Runtime.CompilerServices;
using jQueryApi;

namespace WPEyes 
{
	[IgnoreNamespace]
	public class EyesPoint
	{
		public int EyesLeft;
		public int EyesTop;
		public bool Followable;
		public int LeftPupilLeft;
		public int LeftPupilTop;
		public int RightPupilLeft;
		public int RightPupilTop;
		public int X;
		public int Y;

	    public EyesPoint(int x, int y)
	    {
            X = x;
            Y = y;
	    }

		public EyesPoint Collect(EyesFollow eyesFollow)
		{
			jQueryPosition p = eyesFollow.EyeBalls.GetOffset();

			EyesTop = p.Top;
			EyesLeft = p.Left;

			p = eyesFollow.Pupil1.Position();
			LeftPupilTop = p.Top;
			LeftPupilLeft = p.Left;

			p = eyesFollow.Pupil2.Position();
			RightPupilTop = p.Top;
			// Subtracting 34 puts the right pupil in its own eye's frame, which matches how
			// MovePupil adds 34 back.
			RightPupilLeft = p.Left-34;

			Followable = eyesFollow.IsFollowable;

		    return this;
		}

		public bool Compare(EyesPoint p)
		{
			// X and Y come from the constructor, since Collect never sets them.
			return LeftPupilLeft == p.LeftPupilLeft && 
			       LeftPupilTop == p.LeftPupilTop && 
			       RightPupilLeft == p.RightPupilLeft && 
			       RightPupilTop == p.RightPupilTop && 
			       EyesLeft == p.EyesLeft && 
			       EyesTop == p.EyesTop && 
			       X == p.X && Y == p.Y ;
		}
	}
}
