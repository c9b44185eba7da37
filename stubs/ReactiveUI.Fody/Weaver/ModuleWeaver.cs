// Stand-in for the ReactiveUI.Fody weaver (not served here): in IReactiveObject types, makes [Reactive]
// auto-property setters raise PropertyChanging/PropertyChanged via RaiseAndSetIfChanged, and makes
// [ObservableAsProperty] getters return the ObservableAsPropertyHelper that ToPropertyEx stores.
using System.Collections.Generic;
using System.Linq;
using Fody;
using Mono.Cecil;
using Mono.Cecil.Cil;

public class ModuleWeaver : BaseModuleWeaver
{
    private const string Helpers = "ReactiveUI.Fody.Helpers.";

    public override IEnumerable<string> GetAssembliesForScanning() => Enumerable.Empty<string>();

    public override bool ShouldCleanReference => false;

    public override void Execute()
    {
        foreach (var type in ModuleDefinition.GetTypes().Where(t => t.IsClass).ToList())
        {
            var reactiveObject = FindReactiveObjectInterface(type);
            if (reactiveObject == null) continue;
            foreach (var property in type.Properties.ToList())
            {
                if (Has(property.CustomAttributes, "ReactiveAttribute"))
                    WeaveReactive(type, property, reactiveObject);
                if (Has(property.CustomAttributes, "ObservableAsPropertyAttribute") ||
                    (property.GetMethod != null && Has(property.GetMethod.CustomAttributes, "ObservableAsPropertyAttribute")))
                    WeaveObservableAsProperty(type, property, reactiveObject);
            }
        }
    }

    private static bool Has(IEnumerable<CustomAttribute> attributes, string name) =>
        attributes.Any(a => a.AttributeType.FullName == Helpers + name);

    private static TypeDefinition FindReactiveObjectInterface(TypeDefinition type)
    {
        for (var t = type; t != null; t = t.BaseType?.Resolve())
        {
            var found = t.Interfaces.FirstOrDefault(i => i.InterfaceType.FullName == "ReactiveUI.IReactiveObject");
            if (found != null) return found.InterfaceType.Resolve();
        }
        return null;
    }

    private static TypeReference SelfType(TypeDefinition type)
    {
        if (!type.HasGenericParameters) return type;
        var self = new GenericInstanceType(type);
        foreach (var p in type.GenericParameters) self.GenericArguments.Add(p);
        return self;
    }

    private static FieldReference SelfField(TypeDefinition type, FieldDefinition field) =>
        type.HasGenericParameters ? new FieldReference(field.Name, field.FieldType, SelfType(type)) : (FieldReference)field;

    private static FieldDefinition BackingField(PropertyDefinition property, MethodDefinition accessor)
    {
        var field = accessor?.Body.Instructions.Select(i => i.Operand).OfType<FieldReference>()
            .FirstOrDefault(f => f.Name == $"<{property.Name}>k__BackingField");
        return field?.Resolve();
    }

    private void WeaveReactive(TypeDefinition type, PropertyDefinition property, TypeDefinition reactiveObject)
    {
        var field = BackingField(property, property.SetMethod);
        if (field == null)
            throw new WeavingException($"[Reactive] {type.FullName}.{property.Name} must be an auto-property with a setter");

        var extensions = reactiveObject.Module.GetType("ReactiveUI.IReactiveObjectExtensions");
        var raise = extensions.Methods.Single(m => m.Name == "RaiseAndSetIfChanged" && m.Parameters.Count == 4);
        var call = new GenericInstanceMethod(ModuleDefinition.ImportReference(raise));
        call.GenericArguments.Add(SelfType(type));
        call.GenericArguments.Add(property.PropertyType);

        var body = property.SetMethod.Body;
        body.Instructions.Clear();
        property.SetMethod.DebugInformation.SequencePoints.Clear();
        var il = body.GetILProcessor();
        il.Emit(OpCodes.Ldarg_0);
        il.Emit(OpCodes.Ldarg_0);
        il.Emit(OpCodes.Ldflda, SelfField(type, field));
        il.Emit(OpCodes.Ldarg_1);
        il.Emit(OpCodes.Ldstr, property.Name);
        il.Emit(OpCodes.Call, call);
        il.Emit(OpCodes.Pop);
        il.Emit(OpCodes.Ret);
    }

    private void WeaveObservableAsProperty(TypeDefinition type, PropertyDefinition property, TypeDefinition reactiveObject)
    {
        var getter = property.GetMethod;
        var helperDef = reactiveObject.Module.GetType("ReactiveUI.ObservableAsPropertyHelper`1");
        var helperType = new GenericInstanceType(ModuleDefinition.ImportReference(helperDef));
        helperType.GenericArguments.Add(property.PropertyType);
        var valueGetter = new MethodReference("get_Value", helperDef.GenericParameters[0], helperType) { HasThis = true };

        var field = new FieldDefinition($"${property.Name}Helper", FieldAttributes.Private, helperType);
        type.Fields.Add(field);
        var fieldRef = SelfField(type, field);

        // if (helper != null) return helper.Value; otherwise the original body (the auto-property's default).
        var il = getter.Body.GetILProcessor();
        // Until ToPropertyEx stores a helper, the getter falls through to its own body, so an
        // auto-property initializer's value shows. The ReactiveUI.Fody weaver returns the type's
        // default there instead.
        var original = getter.Body.Instructions[0];
        il.InsertBefore(original, il.Create(OpCodes.Ldarg_0));
        il.InsertBefore(original, il.Create(OpCodes.Ldfld, fieldRef));
        il.InsertBefore(original, il.Create(OpCodes.Brfalse, original));
        il.InsertBefore(original, il.Create(OpCodes.Ldarg_0));
        il.InsertBefore(original, il.Create(OpCodes.Ldfld, fieldRef));
        il.InsertBefore(original, il.Create(OpCodes.Callvirt, ModuleDefinition.ImportReference(valueGetter)));
        il.InsertBefore(original, il.Create(OpCodes.Ret));
    }
}
