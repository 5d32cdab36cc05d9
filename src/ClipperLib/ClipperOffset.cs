/*
 * Enums for offset end caps and corner joins; EndType repeats EndType_ but splits its closed case
 * into polygon and line.
 */
namespace ClipperLib
{
    //used internally ...
    public enum EndType_
    {
        etClosed,
        etButt,
        etSquare,
        etRound
    };

    //used internally ...
    public enum JoinType
    {
        jtSquare,
        jtRound,
        jtMiter
    };

    public enum EndType
    {
        etClosedPolygon,
        etClosedLine,
        etOpenButt,
        etOpenSquare,
        etOpenRound
    };
}
