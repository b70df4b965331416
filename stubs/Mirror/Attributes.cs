// Stand-in for Mirror's attributes: own code, written from the game's calls. There is no weaver: the marked
// methods run where they are called, and [SyncVar] hooks are called by NetworkLoop once per frame.
using System;

namespace Mirror
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SyncVarAttribute : Attribute { public string hook; }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CommandAttribute : Attribute { public bool requiresAuthority = true; }

    [AttributeUsage(AttributeTargets.Method)] public sealed class ClientRpcAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public sealed class TargetRpcAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ServerAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ClientAttribute : Attribute { }
}
