/*
 * Turns a targeting command into attack orders. When the commanding agent's target type is Attack
 * or AllAttack and the chosen object is a valid hostile agent or a destructible object,
 * TargetObject returns true. For a "Combine" action it also gives each qualifying follower the
 * Attack job aimed at that object; any other combineType only runs the checks. Followers are found
 * by scanning gc.agentList for agents whose employer or commander is the commanding agent's
 * interactor.
 */
using UnityEngine;

public class PlayfieldObjectInteractions
{
    //----------------------------------

    public PlayfieldObjectInteractions()
    {
    }

    //----------------------------------

    public bool TargetObject(PlayfieldObject playfieldObject, Agent interactingAgent, PlayfieldObject otherObject, string combineType)
    {

        // The cast throws if playfieldObject is not an Agent, so callers must pass an agent here.
        Agent agent = (Agent)playfieldObject;

        if (agent.commander.target.targetType == "Attack" || agent.commander.target.targetType == "AllAttack")
        {

            if (otherObject != null)
            {                            
                if (otherObject.CompareTag("Agent"))
                {                    
                    Agent otherAgent = (Agent)otherObject;

                    // An agent targeting itself, or an invisible agent, skips both return
                    // statements below and ends at the final return false.
                    if (agent != otherAgent && !otherAgent.invisible)
                    {
                        Relationship otherAgentMyRel = agent.relationships.RelDic[otherAgent.UID];

                        // Aligned and LightAligned agents, prisoners (prisoner non-zero) and dead
                        // agents are rejected; any other relationship makes a valid target.
                        if (agent.relationships.GetRel(otherAgent) != "Aligned" && agent.relationships.GetRel(otherAgent) != "LightAligned" && otherAgent.prisoner == 0 && otherAgent.dead == false && agent != otherAgent)
                        {

                            if (combineType == "Combine")
                            {

                                for (int i = 0; i < agent.gc.agentList.Count; i++)
                                {

                                    Agent follower = agent.gc.agentList[i];

                                    // && binds tighter than ||, so this reads as (employer
                                    // matches) or (commander matches); the null checks stop an
                                    // unset field from matching a null interactor.
                                    if (follower.employer != null && follower.employer == agent.agentInteractions.interactor || follower.commander != null && follower.commander == agent.agentInteractions.interactor)
                                    {
                                        
                                        // Without allAttack, only the commanding agent itself
                                        // receives the order, and only if it also passed the
                                        // follower test above.
                                        if ((agent.agentInteractions.allAttack || follower == agent))
                                        {
                                            
                                            int teamSize = follower.relationships.GetTeamSize(false);
                                            int otherTeamSize = otherAgent.relationships.GetTeamSize(false);

                                            
                                            // teamSize - 1 is clamped to 1..100; e.g. a team size
                                            // of 1 gives 0, clamped to 1, and a team size of 4
                                            // gives 3. The two assessments differ only in the
                                            // fourth argument, 2 for battle and 1 for flee.
                                            float attackAssessment = follower.relationships.AssessBattle(otherAgent, Mathf.Clamp(teamSize - 1, 1, 100), otherTeamSize, 2f, 1f, otherAgentMyRel);
                                            float fleeAssessment = follower.relationships.AssessFlee(otherAgent, Mathf.Clamp(teamSize - 1, 1, 100), otherTeamSize, 1f, 1f, otherAgentMyRel);

                                            
                                            // A follower takes the order only when its attack
                                            // assessment beats its flee assessment; a tie counts
                                            // as refusal, and the follower says WontAttack.
                                            if (attackAssessment > fleeAssessment)
                                            {
                                                
                                                follower.job = "Attack";
                                                follower.StartCoroutine(follower.ChangeJobBig(""));
                                                                    
                                                // assignedPos is a snapshot of the target's position
                                                // when the order is given, while assignedAgent keeps
                                                // a reference to the target.
                                                follower.assignedPos = otherAgent.tr.position;
                                                follower.assignedAgent = otherAgent;

                                                //artificially undo target
                                                agent.agentInteractions.interactor.mainGUI.invInterface.HideTarget();

                                                // HideTarget and this sound run once for each
                                                // follower that accepts, so several accepting
                                                // followers replay them.
                                                agent.gc.audioHandler.Play(agent, "AgentOK");

                                            }
                                            else
                                            {
                                                follower.SayDialogue("WontAttack");
                                            }
                                        }
                                    }
                                }
                            }

                            // True means the target was valid, whether or not combineType was
                            // "Combine" or any follower accepted.
                            return true;
                        
                        }
                        else
                        {
                            return false;
                        }
                    }

                }
                else
                {
                    if (otherObject.CompareTag("ObjectReal"))
                    {                       
                        ObjectReal objectReal = (ObjectReal)otherObject;

                        // Objects are skipped when they share the agent's owner and starting
                        // chunk, unless the agent's ownerID is 0; e.g. ownerID 3 against an object
                        // owned by 3 in the same chunk falls through to the final false.
                        if (agent.ownerID != objectReal.owner || agent.startingChunk != objectReal.startingChunk || agent.ownerID == 0)
                        {
                                                       
                            // Prison objects, destroyed or destroying ones, burning, not-real,
                            // on-floor or unmouseable ones, indestructible ones and those flagged
                            // cantMakeFollowersAttack all return false.
                            if (objectReal.prisonObject == 0  && !objectReal.destroyed && !objectReal.destroying && objectReal.fire == null && !objectReal.notRealObject && !objectReal.OnFloor && objectReal.mouseable && !objectReal.cantBeDestroyed && !objectReal.cantMakeFollowersAttack)
                            {
                            
                                if (combineType == "Combine")
                                {

                                    // An object agent is spawned only when none exists, before the
                                    // loop assigns objectAgent to each follower's assignedAgent.
                                    if (objectReal.objectAgent == null)
                                    {
                                        objectReal.SpawnObjectAgent();
                                    }

                                    for (int i = 0; i < agent.gc.agentList.Count; i++)
                                    {

                                        Agent follower = agent.gc.agentList[i];

                                        if (follower.employer != null && follower.employer == agent.agentInteractions.interactor || follower.commander != null && follower.commander == agent.agentInteractions.interactor)
                                        {

                                            // Unlike the agent branch, there is no battle
                                            // assessment here: every qualifying follower is
                                            // ordered to attack the object.
                                            if ((agent.agentInteractions.allAttack || follower == agent))
                                            {

                                                follower.job = "Attack";
                                                follower.StartCoroutine(follower.ChangeJobBig(""));
                                                                    
                                                follower.assignedPos = objectReal.tr.position;
                                                follower.assignedAgent = objectReal.objectAgent;

                                                //artificially undo target
                                                agent.agentInteractions.interactor.mainGUI.invInterface.HideTarget();

                                                agent.gc.audioHandler.Play(agent, "AgentOK");

                                            }
                                        }
                                    }
                                }

                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                }
            }
        }

        // Reached for any other target type, a null otherObject, an object tagged neither Agent
        // nor ObjectReal, the self or invisible agent case, or an object excluded by ownership.
        return false;
    }

    //----------------------------------

}
