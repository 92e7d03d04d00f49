/*
 * Keeps hooks in per-payload-type lists and runs them when a payload of that type is triggered.
 * Registration appends, so hooks run in registration order and a hook registered twice runs twice;
 * triggering a type with no hooks does nothing.
 */
using System;
using System.Collections.Generic;
using CalviTor.Patch.Core.Loggers;
using CalviTor.Patch.Core.Runtimes;
using CalviTor.Patch.Core.Services;

namespace CalviTor.Patch.Core.Hooks
{
    public class HookService : BaseService<HookService>, IHookService
    {
        private readonly Dictionary<Type, List<IHook>> _hooksMap = new Dictionary<Type, List<IHook>>();
        
        public HookService(IRuntimeContext runtimeContext) : base(runtimeContext)
        {
        }
        
        public override void Initialize()
        {
            base.Initialize();
        }
        
        public void RegisterHook<T>(IHook<T> hook) where T : IHookPayload
        {
            var type = typeof(T);
            if (_hooksMap.TryGetValue(type, out var value))
            {
                value.Add(hook);
                return;
            }

            _hooksMap.Add(type, new List<IHook> { hook });
        }

        public void TriggerHook<T>(T payload) where T : IHookPayload
        {
            // The key is the type argument T, not the payload's runtime type, so a derived payload
            // triggered as its derived type skips hooks registered for a base type.
            var type = typeof(T);
            if(!_hooksMap.TryGetValue(type, out var hooks))
            {
                return;
            }

            for (var i = 0; i < hooks.Count; i++)
            {
                var hook = (IHook<T>)hooks[i];
                hook.Execute(payload);
                
                Logger.Trace($"Hook triggered: [{hook.GetType().FullName}]");
            }
        }
    }
}
