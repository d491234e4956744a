namespace DebuggerEvents{
    /// <summary>
    /// Debug-panel event that sets one named value on the panel (a later value under the same key
    /// replaces it).
    /// </summary>
    public class DebugSetValue : Subject<DebugSetValue>{
        public string key;
        public string value;

        public DebugSetValue Data(string key, string value){
            this.key = key;
            this.value = value;
            return this;
        }
    }
}
