/// <summary>
/// Wind directions in dial order, clockwise from North, so neighbouring values are neighbouring
/// dots; each dial dot's WindInt holds one of these values.
/// </summary>
public enum Wind
{
    North,
    Northeast,
    East,
    Southeast,
    South,
    Southwest,
    West,
    Northwest
}
