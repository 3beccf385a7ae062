// Part of the stand-in for the native engine: binds the scripts' engine calls to the stand-in.
// Weaver.exe ASSEMBLY BINDING_TYPE
// Every static InternalCall method whose name and parameter list the binding type also has as a
// public static method gets a body that calls it. The others are left alone. A second run finds no
// InternalCall left to bind and changes nothing.
using System;
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;

namespace Weaver
{
    public static class Program
    {
        static bool SameSignature(MethodDefinition call, MethodDefinition impl)
        {
            return impl.IsStatic && impl.IsPublic && impl.Name == call.Name
                && impl.ReturnType.FullName == call.ReturnType.FullName
                && impl.Parameters.Count == call.Parameters.Count
                && impl.Parameters.Select(p => p.ParameterType.FullName).SequenceEqual(call.Parameters.Select(p => p.ParameterType.FullName));
        }

        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: Weaver.exe ASSEMBLY BINDING_TYPE");
                return 2;
            }
            int bound = 0;
            using (var module = ModuleDefinition.ReadModule(args[0], new ReaderParameters { InMemory = true, ReadSymbols = true }))
            {
                TypeDefinition binding = module.GetType(args[1]);
                if (binding == null)
                {
                    Console.Error.WriteLine("Weaver: no type " + args[1]);
                    return 1;
                }
                foreach (MethodDefinition call in module.Types.SelectMany(t => t.Methods).Where(m => m.IsStatic && m.IsInternalCall).ToList())
                {
                    MethodDefinition impl = binding.Methods.FirstOrDefault(m => SameSignature(call, m));
                    if (impl == null) continue;
                    call.IsInternalCall = false;
                    call.IsIL = true;
                    call.IsManaged = true;
                    call.Body = new MethodBody(call);
                    ILProcessor il = call.Body.GetILProcessor();
                    foreach (ParameterDefinition p in call.Parameters) il.Emit(OpCodes.Ldarg, p);
                    il.Emit(OpCodes.Call, impl);
                    il.Emit(OpCodes.Ret);
                    bound++;
                }
                if (bound > 0) module.Write(args[0], new WriterParameters { WriteSymbols = true });
            }
            Console.WriteLine("Weaver: bound " + bound + " engine calls in " + args[0]);
            return 0;
        }
    }
}
