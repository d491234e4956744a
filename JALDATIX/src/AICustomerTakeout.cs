/*
 * Builds the behaviour tree for takeout customers, keyed by ai.state through a switch node, just
 * as the guide tree is. These customers spawn at the entrance and wait for their renderer. They
 * then wait for a Movenumber with a dine area, walk there, sit and move to AtBar. When patience
 * runs out, OnDecPatienceOut fires, and the customer may get another try before settling accounts.
 * The Leave and OutRoom states match the guide tree. Reused subtrees are inserted through Clone().
 */
using System.Collections.Generic;
using JALDATIX.Framework;
using UnityEngine;

public class AICustomerTakeout : AICustomer
{
    public override void Build()
    {
        {
            // Sets the exit as the walk target and walks there; only the Leave state uses it.
            var root = BTreeSequenceNode.Create("WalkToExit", new List<BTreeBaseNode>()
            {
                BTreeActionNode.Create("SetTargetExit", AICustomerAction.WalkOutRoom),
                BTreeActionNode.Create("Walking", AICustomerAction.WalkToAim)
            });

            // Celebrates, waits for the celebration to end, then switches the state to Leave and
            // returns BREAK.
            var LeaveRoom = BTreeSequenceNode.Create("LeaveRoom", new List<BTreeBaseNode>()
            {
                BTreeActionNode.Create("Celebrate", AICustomerAction.CelebrateAction),
                BTreeActionNode.Create("CelebrateEnded", AICustomerAction.CelebrateEndedAction),
                BTreeActionNode.Create("ChangeStateToLeave", (input, dt) =>
                {
                    Debug.Log("BTree: LeaveRoom SetState called.");
                    var ai = (AICustomer)input;
                    ai.ChangeState(CustomerState.Leave);
                    return BTreeResult.BREAK;
                }),
            });

            // If a checkout is needed, the customer waits 0.5 seconds, asks to check out and
            // leaves; otherwise the order is cancelled before leaving. Both paths set the Leave
            // state.
            var settleAccountsRoot = BTreeConditionNode.Create("TrySettleAccounts",
                    BTreeActionNode.Create("NeedCheckout", AICustomerAction.NeedCheckout),
                    BTreeSequenceNode.Create("SettleAccounts", new List<BTreeBaseNode> {
                        BTreeDelayNode.Create("DelayTime", 0.5f),
                        BTreeActionNode.Create("ReadyCheckout", AICustomerAction.AskToCheckout),
                        LeaveRoom.Clone(),
                }),
                // else
                BTreeSequenceNode.Create("Leave", new List<BTreeBaseNode> {
                    BTreeActionNode.Create("CancelOrder", AICustomerAction.CancelOrder),
                    LeaveRoom.Clone()
                }));
            

            // Runs after patience is used up. OnDecPatienceOut fires first. If NeedTryAgain and
            // then UseTryAgain both succeed, the branch ends with SUCCESS and the customer stays.
            // If either fails, settle accounts runs.
            var PatientOutNode = BTreeSequenceNode.Create("PatientOutNode", new List<BTreeBaseNode>(){
                BTreeActionNode.Create("PatientOut", (input ,dt) =>{
                    var ai = (AICustomer)input;
                    ai.customer.OnDecPatienceOut();
                    return BTreeResult.SUCCESS;
                }),
                BTreeConditionNode.Create("NeedTyAgainRoot", 
                    BTreeActionNode.Create("NeedTryAgain", (input, dt) =>{
                        var ai = (AICustomer)input;
                        if(ai.customer.NeedTryAgain()) return BTreeResult.SUCCESS;
                        return BTreeResult.FAILURE;
                    }), 
                    BTreeConditionNode.Create("UseTryAgainRoot", 
                        BTreeActionNode.Create("UseTryAgain", (input, dt) =>{
                            var ai = (AICustomer)input;
                            if(ai.customer.UseTryAgain()) return BTreeResult.SUCCESS;
                            return BTreeResult.FAILURE;
                        }), 
                        BTreeActionNode.Create("True", (input, dt) =>{ 
                            return BTreeResult.SUCCESS;
                        }), 
                        settleAccountsRoot.Clone()), 
                    settleAccountsRoot.Clone())
            });
            
            // While DecPatience succeeds, the null branch applies; once it fails, PatientOutNode
            // runs in place of settling accounts directly.
            BTreeBaseNode DecPatienceRoot = BTreeConditionNode.Create("DecPatienceRoot", BTreeActionNode.Create("DecPatience", AICustomerAction.DecPatience), null,  PatientOutNode.Clone());

            // WalkToBar stays RUNNING until a number is assigned and Walking stays RUNNING until
            // arrival. Only after both finish do ArrivedBar and the move to AtBar run.
            var walkToBar = BTreeSequenceNode.Create("WalkToBar", new List<BTreeBaseNode>{
                BTreeActionNode.Create("WalkToBar", AICustomerAction.WalkToBar),
                BTreeActionNode.Create("Walking", AICustomerAction.WalkToAim),
                BTreeActionNode.Create("ArrivedBar", AICustomerAction.ArrivedBar),
                BTreeActionNode.Create("ChangeStateToBar", (input, dt)=>{
                    var ai = (AICustomer)input;
                    ai.ChangeState(CustomerState.AtBar);
                    return BTreeResult.SUCCESS;
                }),
            });

             // Spawns at the entrance, waits until the renderer exists, then runs the walk to the
             // bar; the state becomes AtBar at the end of that walk.
             var enterRoom = BTreeSequenceNode.Create("EnterRoom", new List<BTreeBaseNode> {
                BTreeActionNode.Create("Born", AICustomerAction.OnBorn),
                // Async wait.
                BTreeActionNode.Create("WaitBorn", AICustomerAction.WaitBorn),

                walkToBar.Clone()
            });

            // The same steps as the guide AtBar subtree, but its DecPatienceRoot leads to
            // PatientOutNode, so a patience-out can grant another try.
            var atBar = BTreeSequenceNode.Create("AtBar", new List<BTreeBaseNode>{
                BTreeSequenceNode.Create("Think",new List<BTreeBaseNode>{
                    BTreeActionNode.Create("ThinkBegin", AICustomerAction.OnThinkBegan),
                    BTreeActionNode.Create("Thinking", AICustomerAction.OnThinking),
                    BTreeActionNode.Create("ThinkEnd", AICustomerAction.OnThinkEnded),
                }),
                BTreeActionNode.Create("Order", AICustomerAction.OnOrder),
                BTreeWhileNode.Create("WaitService", 
                    BTreeActionNode.Create("IfNotOrdered", AICustomerAction.CheckOrder), 
                    DecPatienceRoot.Clone(),
                    BTreeResult.FAILURE),
                settleAccountsRoot.Clone(),
            });

            

            // Fires the optional onLeaveBegan callback, walks to the exit, then sets OutRoom and
            // returns BREAK.
            var leaveRoom = BTreeSequenceNode.Create("Leave", new List<BTreeBaseNode>( ){
                BTreeActionNode.Create("LeaveRoomBegan", (input, dt)=>{
                    var ai = (AICustomer)input;
                    if(ai.onLeaveBegan != null)
                    {
                        ai.onLeaveBegan();
                    }
                    return BTreeResult.SUCCESS;
                }),
                root.Clone(),
                BTreeActionNode.Create("SetState", (input, dt)=>{
                    var ai = (AICustomer)input;
                    ai.ChangeState(CustomerState.OutRoom);
                    return BTreeResult.BREAK;
                })
            });

            // Final state: it calls OnLeaveEnded and then the optional onLeaveEnded callback, with
            // no further state change.
            var outRoom = BTreeActionNode.Create("OutRoom", (input, dt)=>{
                var ai = (AICustomer)input;
                ai.customer.OnLeaveEnded();
                if(ai.onLeaveEnded != null)
                {
                    ai.onLeaveEnded();
                }

                return BTreeResult.SUCCESS;
            });

            // Only these four states have subtrees.
            Dictionary<CustomerState, BTreeBaseNode> branch = new Dictionary<CustomerState, BTreeBaseNode>()
            {
                { CustomerState.EnterRoom, enterRoom },
                { CustomerState.AtBar, atBar },
                { CustomerState.Leave, leaveRoom },
                { CustomerState.OutRoom, outRoom }
            };

            // The selector returns ai.state, so each ChangeState call picks the branch used on the
            // next evaluation.
            m_NodeAI = BTreeSwitchNode<CustomerState>.Create("TackoutCustomerAI", (input, dt)=>{
                var ai = (AICustomer)input;
                return ai.state;
            }, branch);

            
        }
    }
}
