using System.Collections.Generic;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    /// <summary>
    /// Three values taken together, equal when all three are (PickListEdit: a shop's name, its id and
    /// its delivery route, each shop once).
    /// </summary>
    public class bi<T1, T2, T3>
    {
        public bi(T1 a, T2 b, T3 c)
        {
            this.a = a;
            this.b = b;
            this.c = c;
        }

        public T1 a { get; private set; }

        public T2 b { get; private set; }

        public T3 c { get; private set; }

        public override bool Equals(object obj)
        {
            var other = obj as bi<T1, T2, T3>;
            return other != null && EqualityComparer<T1>.Default.Equals(a, other.a)
                && EqualityComparer<T2>.Default.Equals(b, other.b) && EqualityComparer<T3>.Default.Equals(c, other.c);
        }

        public override int GetHashCode()
        {
            return (EqualityComparer<T1>.Default.GetHashCode(a) * 31 + EqualityComparer<T2>.Default.GetHashCode(b)) * 31
                + EqualityComparer<T3>.Default.GetHashCode(c);
        }
    }
}
