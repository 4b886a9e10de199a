# The stand-ins' environment for starting or testing the Sequencer here; source it from the
# repository root. Points Mono's registry at the registry stand-in (stubs/registry), and builds
# and preloads the ER230 stand-in's modem-line library (stubs/er230/modemlines.c).
mkdir -p stubs/er230/bin
gcc -shared -fPIC -o stubs/er230/bin/modemlines.so stubs/er230/modemlines.c -ldl
export MONO_REGISTRY_PATH="$PWD/stubs/registry"
export LD_PRELOAD="$PWD/stubs/er230/bin/modemlines.so"
