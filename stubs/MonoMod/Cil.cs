// Stand-in for MonoMod.Cil over the real Mono.Cecil instructions: an IL context holding a method body,
// a cursor that finds, edits, removes and emits instructions in it, and the Match* tests on instructions.
// Nothing here rewrites running code: the game stand-in has no IL, so manipulators are never applied.
using System;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Collections.Generic;
using MonoMod.Utils;

namespace MonoMod.Cil
{
    public enum MoveType
    {
        Before,
        AfterLabel,
        After
    }

    public class ILContext
    {
        public delegate void Manipulator(ILContext il);

        public MethodDefinition Method { get; }
        public MethodBody Body => Method.Body;
        public Collection<Instruction> Instrs => Body.Instructions;

        public ILContext(MethodDefinition method)
        {
            Method = method;
        }

        public override string ToString()
        {
            var text = new System.Text.StringBuilder("// " + Method.FullName + "\n");
            foreach (Instruction instr in Instrs)
                text.Append(instr.OpCode.Name).Append(' ').Append(instr.Operand).Append('\n');
            return text.ToString();
        }
    }

    public class ILCursor
    {
        private int m_index;
        // After a match that leaves the cursor before it, the next search starts one further on.
        private bool m_searchPastNext;

        public ILContext Context { get; }
        private Collection<Instruction> Instrs => Context.Instrs;

        public ILCursor(ILContext context)
        {
            Context = context;
        }

        // A negative index counts from the end, -1 being the end itself.
        public int Index
        {
            get => m_index;
            set
            {
                if (value < 0)
                    value += Instrs.Count + 1;
                if (value < 0 || value > Instrs.Count)
                    throw new ArgumentOutOfRangeException(nameof(value), value, "outside 0.." + Instrs.Count + " in " + Context.Method.Name);
                m_index = value;
                m_searchPastNext = false;
            }
        }

        public Instruction Next => m_index < Instrs.Count ? Instrs[m_index] : null;

        public bool TryGotoNext(MoveType moveType, params Func<Instruction, bool>[] predicates)
        {
            for (int start = m_index + (m_searchPastNext ? 1 : 0); start + predicates.Length <= Instrs.Count; start++)
            {
                if (MatchesAt(start, predicates))
                {
                    Index = moveType == MoveType.After ? start + predicates.Length : start;
                    m_searchPastNext = moveType != MoveType.After;
                    return true;
                }
            }
            return false;
        }

        private bool MatchesAt(int start, Func<Instruction, bool>[] predicates)
        {
            for (int i = 0; i < predicates.Length; i++)
            {
                if (!predicates[i](Instrs[start + i]))
                    return false;
            }
            return true;
        }

        public ILCursor Remove() => RemoveRange(1);

        public ILCursor RemoveRange(int count)
        {
            if (count < 0 || m_index + count > Instrs.Count)
                throw new ArgumentOutOfRangeException(nameof(count), count, "only " + (Instrs.Count - m_index) + " instructions after the cursor");
            for (int i = 0; i < count; i++)
                Instrs.RemoveAt(m_index);
            m_searchPastNext = false;
            return this;
        }

        // Inserts before Next and stays after the new instruction.
        private ILCursor Insert(OpCode opcode, object operand)
        {
            Instruction instr = Instruction.Create(OpCodes.Nop);
            instr.OpCode = opcode;
            instr.Operand = operand;
            Instrs.Insert(m_index, instr);
            m_index++;
            m_searchPastNext = false;
            return this;
        }

        public ILCursor Emit(OpCode opcode) => Insert(opcode, null);

        // Locals and parameters given by number are kept as that number.
        public ILCursor Emit(OpCode opcode, object operand) => Insert(opcode, operand);

        // A call whose operand is the delegate itself, standing for the call MonoMod would weave in.
        public ILCursor EmitDelegate<TDelegate>(TDelegate cb) where TDelegate : Delegate => Insert(OpCodes.Call, cb);
    }

    public static class ILPatternMatchingExt
    {
        private static bool Is(Instruction instr, params OpCode[] opcodes) => Array.IndexOf(opcodes, instr.OpCode) >= 0;

        // The number of an argument or local: from a short-form opcode, or from the operand.
        private static int Number(Instruction instr, int shortFormBase, params OpCode[] shortForms)
        {
            int i = Array.IndexOf(shortForms, instr.OpCode);
            if (i >= 0)
                return shortFormBase + i;
            switch (instr.Operand)
            {
                case ParameterDefinition p: return p.Sequence;
                case VariableDefinition v: return v.Index;
                case int n: return n;
                case sbyte n: return n;
                case byte n: return n;
                default: return -1;
            }
        }

        public static bool MatchLdarg(this Instruction instr, int index)
            => Is(instr, OpCodes.Ldarg, OpCodes.Ldarg_S, OpCodes.Ldarg_0, OpCodes.Ldarg_1, OpCodes.Ldarg_2, OpCodes.Ldarg_3)
               && Number(instr, 0, OpCodes.Ldarg_0, OpCodes.Ldarg_1, OpCodes.Ldarg_2, OpCodes.Ldarg_3) == index;

        public static bool MatchLdloc(this Instruction instr, int index)
            => Is(instr, OpCodes.Ldloc, OpCodes.Ldloc_S, OpCodes.Ldloc_0, OpCodes.Ldloc_1, OpCodes.Ldloc_2, OpCodes.Ldloc_3)
               && Number(instr, 0, OpCodes.Ldloc_0, OpCodes.Ldloc_1, OpCodes.Ldloc_2, OpCodes.Ldloc_3) == index;

        public static bool MatchStloc(this Instruction instr, int index)
            => Is(instr, OpCodes.Stloc, OpCodes.Stloc_S, OpCodes.Stloc_0, OpCodes.Stloc_1, OpCodes.Stloc_2, OpCodes.Stloc_3)
               && Number(instr, 0, OpCodes.Stloc_0, OpCodes.Stloc_1, OpCodes.Stloc_2, OpCodes.Stloc_3) == index;

        public static bool MatchLdloca(this Instruction instr, int index)
            => Is(instr, OpCodes.Ldloca, OpCodes.Ldloca_S) && Number(instr, 0) == index;

        public static bool MatchLdcR4(this Instruction instr, float value)
            => instr.OpCode == OpCodes.Ldc_R4 && instr.Operand is float f && f == value;

        public static bool MatchLdstr(this Instruction instr, string value)
            => instr.OpCode == OpCodes.Ldstr && instr.Operand as string == value;

        public static bool MatchConvR4(this Instruction instr) => instr.OpCode == OpCodes.Conv_R4;
        public static bool MatchMul(this Instruction instr) => instr.OpCode == OpCodes.Mul;
        public static bool MatchDiv(this Instruction instr) => instr.OpCode == OpCodes.Div;

        // typeFullName in Cecil's form, nested types joined with '/'.
        public static bool MatchLdfld(this Instruction instr, string typeFullName, string name)
            => instr.OpCode == OpCodes.Ldfld && Extensions.Is(instr.Operand, typeFullName, name);

        public static bool MatchCallOrCallvirt<T>(this Instruction instr, string name)
            => Is(instr, OpCodes.Call, OpCodes.Callvirt) && Extensions.Is(instr.Operand, typeof(T).FullName.Replace('+', '/'), name);
    }
}

namespace MonoMod.Utils
{
    public static class Extensions
    {
        // Whether a member operand (a Cecil reference or a reflection member) is typeFullName::name.
        public static bool Is(object member, string typeFullName, string name)
        {
            switch (member)
            {
                case MemberReference r: return r.Name == name && r.DeclaringType?.FullName == typeFullName;
                case System.Reflection.MemberInfo m: return m.Name == name && m.DeclaringType?.FullName.Replace('+', '/') == typeFullName;
                default: return false;
            }
        }
    }
}
