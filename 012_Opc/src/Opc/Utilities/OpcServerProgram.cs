/*
 * Runs a subclass's DoWork on a background thread under a program state machine with the states
 * Ready, Running, Suspended and Halted, and publishes that machine in an address space. Start,
 * Halt, Reset, Resume and Suspend move between states by creating, starting or aborting the worker
 * thread. ChangeStatus keeps CurrentState's name, number, display name and standard state id in
 * step. CreateNodeStructure exposes CurrentState's fields as read-only properties backed by getter
 * delegates, and exposes the five transitions as methods. It records every created id so that
 * DeleteNodeStructurer can remove them again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Opc.Types;
using System.Threading;
using System.Diagnostics;

namespace Opc.Utilities
{
    public abstract class OpcServerProgram : ProgramStateMachineType, INodeStructureCreateable
    {
        /// <summary>
        /// Numbering starts at 1, so Ready, Running, Suspended and Halted are 1 to 4; ChangeStatus
        /// stores these values in CurrentState.Number.
        /// </summary>
        protected enum ProgramStates : UInt32
        {
            Ready = 1,
            Running,
            Suspended,
            Halted
        }


        /// <summary>
        /// Null until the first Reset. Each thread object is started at most once, and Resume swaps
        /// in a new one after the old one has ended.
        /// </summary>
        private Thread m_workerThread = null;

        /// <summary>
        /// Every node id made by CreateNodeStructure; DeleteNodeStructurer consumes this list.
        /// </summary>
        protected List<NodeId> m_createdNodes = new List<NodeId>();

        /// <summary>
        /// Runs on the worker thread; whether it returns, throws or is aborted, the program then
        /// moves to Halted.
        /// </summary>
        protected abstract void DoWork();

        protected bool IsRunning
        {
            // Compares the stored state number rather than the thread's liveness, so a DoWork that
            // has ended on its own reads as not running.
            get { return this.CurrentState.Number == (UInt16)ProgramStates.Running; }
        }

        public OpcServerProgram()
        {
            this.CurrentState = new FiniteStateVariableType();
            // The constructor only sets Ready; no thread exists until Reset or Resume creates one.
            this.ChangeStatus(ProgramStates.Ready);
        }


        /// <summary>
        /// The Id is set to the standard ProgramStateMachine state node that matches the chosen
        /// state.
        /// </summary>
        private void ChangeStatus(ProgramStates state)
        {
            CurrentState.Name = state.ToString();
            CurrentState.Number = (uint)state;
            CurrentState.EffectiveDisplayName = new LocalizedText(state.ToString());
            switch (state)
            {
                case ProgramStates.Ready:
                    {
                        this.CurrentState.Id = new NodeId(Opc.Types.NodeIds.ProgramStateMachine_Ready);
                        break;
                    }

                case ProgramStates.Running:
                    {
                        this.CurrentState.Id = new NodeId(Opc.Types.NodeIds.ProgramStateMachine_Running);
                        break;
                    }

                case ProgramStates.Suspended:
                    {
                        this.CurrentState.Id = new NodeId(Opc.Types.NodeIds.ProgramStateMachine_Suspended);
                        break;
                    }

                case ProgramStates.Halted:
                    {
                        this.CurrentState.Id = new NodeId(Opc.Types.NodeIds.ProgramStateMachine_Halted);
                        break;
                    }
            }
        }

        public override void Start()
        {
            // Halt stops any live worker and leaves a new, unstarted thread behind, so Resume only
            // has to start it. Start therefore always runs DoWork from the beginning on a new
            // thread.
            this.Halt();
            this.Resume();
        }

        public override void Halt()
        {
            // Suspend aborts the worker first, so Reset finds IsRunning false and simply builds a
            // new thread. The Ready state that Reset sets is then overwritten with Halted.
            this.Suspend();
            this.Reset();
            ChangeStatus(ProgramStates.Halted);
        }

        public override void Reset()
        {
            // A running worker is stopped before the thread field is replaced, so the old thread
            // is not left alive without a reference.
            if (this.IsRunning)
                this.Suspend();

            // A Thread can be started only once, so Reset prepares a new one each time; Resume
            // calls Reset again once a started thread has ended.
            this.m_workerThread = new Thread(this.DoWorkInternal);
            m_workerThread.Name = "OpcServerProgramInternalWork";
            m_workerThread.IsBackground = true;

            ChangeStatus(ProgramStates.Ready);
        }

        public override void Resume()
        {
            // Resume creates a thread when none exists or the previous one has already ended.
            if (this.m_workerThread == null
                || (!this.m_workerThread.IsAlive
                    && (this.m_workerThread.ThreadState & System.Threading.ThreadState.Unstarted) == 0))
                this.Reset();

            // Callers must not resume while the worker is alive, because that thread has already
            // been started and Thread.Start throws on a started thread.
            ChangeStatus(ProgramStates.Running);
            this.m_workerThread.Start();
        }

        public override void Suspend()
        {
            // Only a live worker is aborted; it gets up to 5 seconds to finish its catch and
            // finally blocks.
            if (this.m_workerThread != null && this.m_workerThread.IsAlive)
            {
                try
                {
                    System.Diagnostics.Trace.TraceWarning("Aborting OpcProgram thread");
                    this.m_workerThread.Abort();
                    this.m_workerThread.Join(5000);
                }
                catch (Exception)
                {
                    // A failure is swallowed if the thread has ended anyway, and rethrown only
                    // while the thread is still alive.
                    if (this.m_workerThread.IsAlive)
                        throw;
                }
            }

            // Set after Join, so it replaces the Halted state that the aborted worker's finally
            // block wrote.
            ChangeStatus(ProgramStates.Suspended);
        }

        /// <summary>
        /// The signature matches ParameterizedThreadStart; Thread.Start is called without an
        /// argument, so data is null.
        /// </summary>
        private void DoWorkInternal(object data)
        {
            try
            {
                this.DoWork();
            }
            catch (ThreadAbortException)
            {
                // An abort from Suspend is logged as an ordinary end rather than as an error; the
                // finally block still runs.
                Trace.WriteLine("Program aborted");
            }
            catch (Exception ex)
            {
                Trace.TraceError("Exception in Program: " + ex.Message);
            }
            finally
            {
                // Every exit path, including DoWork returning normally, leaves the program Halted.
                ChangeStatus(ProgramStates.Halted);
            }
        }

        private DataValue getCurrentState(Dictionary<string, object> user_args)
        {
            return null;
        }

        /// <summary>
        /// These getters are handed to the property nodes below and read CurrentState on each call
        /// instead of caching it.
        /// </summary>
        private DataValue getName(Dictionary<string, object> user_args)
        {
            return new DataValue(new Variant(CurrentState.Name));
        }

        private DataValue getNumber(Dictionary<string, object> user_args)
        {
            return new DataValue(new Variant(CurrentState.Number));
        }

        private DataValue getEffectiveDisplayName(Dictionary<string, object> user_args)
        {
            return new DataValue(new Variant(CurrentState.EffectiveDisplayName));
        }

        private DataValue getId(Dictionary<string, object> user_args)
        {
            return new DataValue(new Variant(CurrentState.Id));
        }

        /// <summary>
        /// These handlers wrap the transitions; none of them reads input or returns output,
        /// matching the argumentless method nodes created below.
        /// </summary>
        private Variant[] StartMethod(Variant[] args)
        {
            this.Start();
            return null;
        }
        private Variant[] SuspendMethod(Variant[] args)
        {
            this.Suspend();
            return null;
        }
        private Variant[] ResumeMethod(Variant[] args)
        {
            this.Resume();
            return null;
        }
        private Variant[] ResetMethod(Variant[] args)
        {
            this.Reset();
            return null;
        }
        private Variant[] HaltMethod(Variant[] args)
        {
            this.Halt();
            return null;
        }

        public virtual void CreateNodeStructure(IDataStore datastore, NodeId parentNode)
        {
            // use execution nodes to read from the Program object

            NodeId currentState = NodeStructureCreator.CreateVariableNode(datastore, parentNode, "CurrentState", new NodeId(VariableTypeIds.FiniteStateVariableType), new VariableNodeExecuteable(this.getCurrentState, null), variable_type: VariableTypeIds.BaseVariableType);
            // CurrentState is a HasComponent child of the parent, with FiniteStateVariableType
            // passed as its data type; its four fields are read-only properties beneath it.
            this.m_createdNodes.Add(currentState);
            this.m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, currentState, "Name", DataTypeIds.QualifiedName, new VariableNodeExecuteable(this.getName, null)));
            this.m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, currentState, "Number", DataTypeIds.UInt32, new VariableNodeExecuteable(this.getNumber, null)));
            this.m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, currentState, "EffectiveDisplayName", DataTypeIds.LocalizedText, new VariableNodeExecuteable(this.getEffectiveDisplayName, null)));
            this.m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, currentState, "Id", DataTypeIds.NodeId, new VariableNodeExecuteable(this.getId, null)));

            // An object node that wraps this program instance.
            this.m_createdNodes.Add(NodeStructureCreator.CreateObjectNode(datastore, parentNode, "FinalResultData", new ObjectNodeExecuteable(this)));

            // Each of these calls returns just the method's id, since no arguments are given.
            this.m_createdNodes.AddRange(NodeStructureCreator.CreateMethodNode(datastore, parentNode, "Start", null, null, new MethodNodeExecuteable(this.StartMethod)));
            this.m_createdNodes.AddRange(NodeStructureCreator.CreateMethodNode(datastore, parentNode, "Suspend", null, null, new MethodNodeExecuteable(this.SuspendMethod)));
            this.m_createdNodes.AddRange(NodeStructureCreator.CreateMethodNode(datastore, parentNode, "Resume", null, null, new MethodNodeExecuteable(this.ResumeMethod)));
            this.m_createdNodes.AddRange(NodeStructureCreator.CreateMethodNode(datastore, parentNode, "Reset", null, null, new MethodNodeExecuteable(this.ResetMethod)));
            this.m_createdNodes.AddRange(NodeStructureCreator.CreateMethodNode(datastore, parentNode, "Halt", null, null, new MethodNodeExecuteable(this.HaltMethod)));

        }

        public virtual void DeleteNodeStructurer(IDataStore datastore)
        {
            // Removes only the ids in the store's namespace, with their references, and keeps the
            // rest listed, so calling this for several stores cleans up each one in turn.
            datastore.DeleteNodes(m_createdNodes.FindAll(elements => { return elements.Namespace == datastore.Namespace; }), true);
            m_createdNodes.RemoveAll(elements => { return elements.Namespace == datastore.Namespace; });
        }

    }
}
