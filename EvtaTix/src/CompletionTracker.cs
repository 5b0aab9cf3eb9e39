using System;
using System.Collections.Generic;
using EvtaTix.Utilities;

/// <summary>
/// track when all conditions have been met. Uses an Enum type to track the conditions
/// and a callback for when the condition has been met
/// </summary>
/// <typeparam name="ConditionType">enum to use as condition keys</typeparam>
public class CompletionTracker<ConditionType> where ConditionType : struct, IComparable, IConvertible, IFormattable
{
    /// <summary>
    /// tracks when conditions by key are met
    /// </summary>
    private Dictionary<ConditionType, bool> m_completionByType;
    /// <summary>
    /// Action called when all conditions are met
    /// </summary>
    public Action OnCompletion;
    /// <summary>
    /// Action called when individual conditions are met
    /// </summary>
    public Action<ConditionType> OnPhaseCompleted;

    /// <summary>
    /// constructor. adds all enum conditions to a dictionary to track when all conditions are met. 
    /// </summary>
    /// <param name="onCompletionCallback">triggers when all conditions are met.</param>
    public CompletionTracker(Action onCompletionCallback)
    {
        // For a non-enum type the dictionary stays null and the completion callback is not stored.
        if (!typeof(ConditionType).IsEnum)
        {
            DebugLog.LogError($"{nameof(CompletionTracker<ConditionType>)} only supports enums as type parameters - tracking will not work for type: {typeof(ConditionType).Name}");
            return;
        }

        m_completionByType = new Dictionary<ConditionType, bool>();
        // Every enum value starts incomplete, so each must be marked before completion. Enum
        // members that share a value count as one key.
        Array allConditionTypes = Enum.GetValues(typeof(ConditionType));
        foreach (ConditionType type in allConditionTypes)
        {
            m_completionByType[type] = false;
        }

        OnCompletion = onCompletionCallback;
    }

    /// <summary>
    /// mark a condition complete
    /// </summary>
    /// <param name="condition">condition to mark complete</param>
    /// <returns>returns whether all conditions are met.</returns>
    public bool MarkConditionComplete(ConditionType condition)
    {
        // Marking an already complete condition is allowed and fires OnPhaseCompleted again. A
        // value outside the enum is added as a new key.
        m_completionByType[condition] = true;

        if(OnPhaseCompleted != null)
        {
            OnPhaseCompleted(condition);
        }

        // Recomputed from all entries on every call.
        AllConditionsMet = true;
        foreach (bool met in m_completionByType.Values)
        {
            if (!met)
            {
                AllConditionsMet = false;
                break;
            }
        }
        // OnCompletion fires on every call while all conditions are met, not only the first time.
        if (AllConditionsMet && OnCompletion != null)
        {
            OnCompletion();
        }

        return AllConditionsMet;
    }

    /// <summary>
    /// check whether a condition is complete
    /// </summary>
    public bool IsConditionComplete(ConditionType condition)
    {
        // Throws KeyNotFoundException for a value not defined in the enum.
        return m_completionByType[condition];
    }

    /// <summary>
    /// whether all conditions are met
    /// </summary>
    public bool AllConditionsMet { get; private set; }

    /// <summary>
    /// returns then percent of phases that are complete on scale [0,1]
    /// </summary>
    public float PercentPhasesComplete
    {
        get
        {
            // For example, 3 of 4 conditions met gives 0.75. An enum with no members gives 0/0,
            // which is NaN.
            float total = m_completionByType.Count;
            float count = 0f;
            foreach (bool met in m_completionByType.Values)
            {
                if(met)
                {
                    count += 1f;
                }
            }

            return count / total;
        }
    }
}
