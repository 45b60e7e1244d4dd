/*
 * Binds named test and action methods on a component to delegates through reflection, so menus can
 * check whether an action applies and then run it. RefreshActions looks up each entry's testName
 * on the runtime type and, only if that is found, its actionName. GetDelegate builds an Action or
 * Func type from the method's parameters and return type and binds it to this instance. Initialize
 * runs the refresh, and subclasses override it to set their own state first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using UnityEngine;

public class ClActionable : MonoBehaviour {
    [SerializeField]
    public Action[] actions;
    

    /// <summary>
    /// GetType returns the runtime subclass, so public methods declared on subclasses such as
    /// ClEntity are found here. An entry whose test name does not resolve is left unchanged, and
    /// its action name is never looked up.
    /// </summary>
    public void RefreshActions() {
        Type type = GetType();
        foreach (Action action in actions) {
            MethodInfo testInfo = type.GetMethod(action.testName);
            if (testInfo != null) {
                action.testMethod = GetDelegate(testInfo, this);
                MethodInfo actionInfo = type.GetMethod(action.actionName);
                if (actionInfo != null) {
                    action.actionMethod = GetDelegate(actionInfo, this);
                }
            }
        }
    }

    private Delegate GetDelegate(MethodInfo method, object instance) {
        List<Type> delegateParameters = new List<Type>();
        foreach (ParameterInfo parameterInfo in method.GetParameters()) {
            delegateParameters.Add(parameterInfo.ParameterType);
        }
        Type delegateType;
        if (method.ReturnType == typeof(void)) {
            delegateType = Expression.GetActionType(delegateParameters.ToArray());
        } else {
            // Func types take the return type as their last generic argument, so a bool method
            // with no parameters such as TrueTest yields Func<bool>.
            delegateParameters.Add(method.ReturnType);
            delegateType = Expression.GetFuncType(delegateParameters.ToArray());
        }
        return Delegate.CreateDelegate(delegateType, instance, method);
    }

    public virtual void Initialize() {
        RefreshActions();
    }

    /// <summary>
    /// Always passes, so an action can use it as its test name when it has no condition.
    /// </summary>
    public bool TrueTest() {
        return true;
    }
}
