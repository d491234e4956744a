namespace QUARINIX
{
    /// <summary>
    /// MethodsProto runs one state at a time: OnEnter when it becomes current, OnExecute every
    /// update, OnExit when it is replaced or reset. Each state names its type in currentStateType
    /// (on entering), which GetCurrentStateType reports; before that it is Invalid.
    /// </summary>
    public abstract class MethodState
    {
        protected MethodStateType currentStateType = MethodStateType.Invalid;

        public MethodStateType GetCurrentStateType()
        {
            return currentStateType;
        }

        public abstract void OnEnter(MethodsProto mt);

        public abstract void OnExecute(MethodsProto mt, float dt);

        public abstract void OnExit(MethodsProto mt);
    }
}
