using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace Business.Tests
{
    /// <summary>
    /// Test double of an interface for the collaborators a test does not exercise (the phone's
    /// device, scanner, push notifications...): each member answers what the test sets for its
    /// name, otherwise the default value (an empty sequence for a sequence, a completed task for
    /// Task members).
    /// </summary>
    public class TestDouble<T> : DispatchProxy where T : class
    {
        private readonly Dictionary<string, Func<object[], object>> _answers = new Dictionary<string, Func<object[], object>>();

        public static T Create(Action<TestDouble<T>> setup = null)
        {
            var proxy = Create<T, TestDouble<T>>();
            setup?.Invoke((TestDouble<T>)(object)proxy);
            return proxy;
        }

        public TestDouble<T> Answer(string member, Func<object[], object> answer)
        {
            _answers[member] = answer;
            return this;
        }

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            var name = targetMethod.Name.StartsWith("get_") ? targetMethod.Name.Substring(4) : targetMethod.Name;
            if (_answers.TryGetValue(name, out var answer))
            {
                return answer(args);
            }

            var returnType = targetMethod.ReturnType;
            if (returnType == typeof(void))
            {
                return null;
            }
            if (returnType == typeof(Task))
            {
                return Task.CompletedTask;
            }
            if (returnType.IsGenericType && returnType.GetGenericTypeDefinition() == typeof(Task<>))
            {
                var result = returnType.GetGenericArguments()[0];
                return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(result).Invoke(null, new[] { DefaultOf(result) });
            }
            return DefaultOf(returnType);
        }

        /// <summary>
        /// The default value, an empty sequence for a sequence.
        /// </summary>
        private static object DefaultOf(Type type)
        {
            if (type.IsValueType)
            {
                return Activator.CreateInstance(type);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>))
            {
                return Array.CreateInstance(type.GetGenericArguments()[0], 0);
            }
            return null;
        }
    }
}
