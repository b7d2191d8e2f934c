// Two values kept together, e.g. a beam appearance time range and its weight in a level table.
public class Pair<T1, T2>
{
    public T1 First;
    public T2 Second;
}
