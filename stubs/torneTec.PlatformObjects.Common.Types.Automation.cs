// Stand-in for the host's automation enumerator wrapper (torneTec.PlatformObjects.Common.Types.Automation).
using System.Collections;

namespace torneTec.PlatformObjects.Common.Types.Automation
{
    /// <summary>Hands an enumerator out to automation clients.</summary>
    public class GenericEnumeratorWrapper : IEnumerator
    {
        private readonly IEnumerator enumerator;

        public GenericEnumeratorWrapper(IEnumerator enumerator)
        {
            this.enumerator = enumerator;
        }

        public object Current { get { return enumerator.Current; } }

        public bool MoveNext()
        {
            return enumerator.MoveNext();
        }

        public void Reset()
        {
            enumerator.Reset();
        }
    }
}
