/*
 * Two event payload types, a log string and an enable flag, each filled by a Data setter that
 * returns itself for chaining.
 */
namespace DebuggerEvents{
    public class DebugLog : Subject<DebugLog>{
        public string log;

        public DebugLog Data(string log){
            this.log = log;
            return this;
        }
    }

    public class DebugEnable : Subject<DebugEnable>{
        public bool enable;

        public DebugEnable Data(bool enable){
            this.enable = enable;
            return this;
        }
    }
}
