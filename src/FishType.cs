// Board and FishList need one entry for every kind a scene's fish use.
public enum FishType
{
    Perch,
    Carp,
    Pike,
    Catfish
}
