/*
 * Quest definition that counts raised events down to completion. ApplyEventsToHandler subscribes
 * the counter to the action event, and RevertEventsToHandler unsubscribes it. onQuestComplete
 * reports completion with the quest itself. Quest is a separate serializable progress record
 * matched by id.
 */
using Obvious.Soap;
using UnityEngine;
using UnityEngine.InputSystem;

[CreateAssetMenu(fileName = "QuestData", menuName = "Scriptable Objects/QuestData")]
public class QuestData : ScriptableObject
{
    public int id;
    public int mapId;
    public string questName;
    public string questDescription;

    public QuestType questType;
    public int requiredLevel;
    public float xpReward;
    public float timeBased;

    public int requiredActionAmount;
    public ScriptableEventNoParam onRequiredActionPush;
    public ScriptableEventInt onRequiredActionAmountPush;

    public System.Action<QuestData> onQuestComplete;

    public void ApplyEventsToHandler()
    {
        switch (questType)
        {
            default:
                // Every quest type takes this default branch, so only the no-parameter event is
                // subscribed.
                onRequiredActionPush.OnRaised += ListenerHandler;
                break;
        }
    }

    public void RevertEventsToHandler()
    {
        switch (questType)
        {
            default:
                onRequiredActionPush.OnRaised -= ListenerHandler;
                break;
        }
    }

    void ListenerHandler()
    {
        // This decrements the asset's own field, so progress changes the asset itself. Starting
        // from 2, the second raise reaches 0 and completes, and every later raise invokes
        // completion again.
        requiredActionAmount--;
        if (requiredActionAmount <= 0)
        {
            onQuestComplete?.Invoke(this);
        }
    }
}

[System.Serializable]
public class Quest
{
    public int id;
    public int amountOfDone;
    public bool isComplete;
}
